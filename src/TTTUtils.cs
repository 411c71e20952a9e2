/*
 * Static helpers for bool/int conversion, recursive layer assignment, and destroying objects with
 * a voxel explosion. DestroyAndTryToExplode first explodes the object, then passes it to
 * ObjectPool.Destroy. The explosion prefers a PicaVoxel Volume on the object or its children.
 * Otherwise it copies a VoxelMax VoxelContainer's voxels into a PicaVoxel batch for the particle
 * system.
 */
using UnityEngine;

using VoxelMax;
using PicaVoxel;

public static class TTTUtils
{
    //Convert bool to int
    public static int BoolToInt(this bool value)
    {
        return value ? 1 : 0;
    }

    //Convert int to bool
    public static bool IntToBool(this int value)
    {
        // Any nonzero value, negatives included, maps to true.
        return value != 0 ? true : false;
    }


    //Set layer recursively
    public static void SetLayerRecursively(GameObject go_, int layer_)
    {
        go_.layer = layer_;

        foreach (Transform child in go_.transform)
        {
            SetLayerRecursively(child.gameObject, layer_);
        }
    }

    /// <summary>
    /// The root keeps its own layer; only its descendants change.
    /// </summary>
    public static void SetChildrenLayerRecursively(GameObject go_, int layer_)
    {
        foreach (Transform child in go_.transform)
        {
            SetLayerRecursively(child.gameObject, layer_);
        }
    }

    //Destroy GameObject, try to explode it
    public static void DestroyAndTryToExplode(GameObject go)
    {
        TryToExplode(go);
        ObjectPool.Destroy(go);
    }

    //Explode GameObject
    public static void TryToExplode(GameObject go)
    {
        var volume = go.GetComponentInChildren<PicaVoxel.Volume>();

        if (null != volume)
        {
            volume.Destruct(4f, false, 40);
        }
        else
        {
            var container = go.GetComponentInChildren<VoxelContainer>();
            if (container)
            {
                ExplodeIntoVoxels(container);
            }
        }
    }

    //Explode VoxelContainer
    public static void ExplodeIntoVoxels(VoxelContainer vc)
    {
        Batch volume = new Batch(null);

        // Holding the lock on vc.voxels keeps other code that locks the same dictionary out while
        // its values are enumerated.
        lock (vc.voxels)
        {
            foreach (var voxelElement in vc.voxels.Values)
            {
                var voxel = new PicaVoxel.Voxel();

                voxel.Value = 128;
                voxel.Color = voxelElement.color;
                voxel.State = VoxelState.Hidden;
                // Each voxel is added at its world position, converted from the container's local
                // position with TransformPoint.
                volume.Add(voxel, 0, 0, 0,
                           vc.gameObject.transform.TransformPoint(voxelElement.position));

            }
        }

        float particleVelocity = 2f;

        if (volume.Voxels.Count > 0 && VoxelParticleSystem.Instance != null)
            VoxelParticleSystem.Instance.SpawnBatch(volume,
                    delegate (Vector3 pos) { return ((pos + Random.insideUnitSphere) - vc.transform.position) * Random.Range(-particleVelocity, particleVelocity); },
                    0.14f);

        // The batch is disposed whether or not anything was spawned.
        volume.Dispose();
    }
}
