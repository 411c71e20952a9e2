using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class PivotBasedCameraRig : AbstractTargetFollower
    {
        // This script is designed to be placed on the root object of a camera rig,
        // comprising 3 gameobjects, each parented to the next:
        //                     Camera Rig
        //                           Pivot
        //                             Camera

        protected Transform m_Cam;                  // the transform of the camera
        protected Transform m_Pivot;                            // the point at which the camera pivots around

        protected Vector3 m_LastTargetPosition;
        

        /// <summary>
        /// Expects the camera one level below the pivot; with no child Camera this throws.
        /// Overrides of Awake should call base.
        /// </summary>
        protected virtual void Awake()
        {
            // find the camera in the object hierarchy
            m_Cam = GetComponentInChildren<Camera>().transform;
            m_Pivot = m_Cam.parent;
        }
    }
}
