/*
 * Camera rig that eases its height toward the player and fits its orthographic cameras to the
 * screen. FollowTarget, driven by the base follower, lerps only y toward the target plus the
 * player's calamityOffset and pauses while the player is dead or falling. checkWindowSize runs in
 * Awake and each Update but works only when the resolution changes; it then resizes child cameras,
 * moves oilContainer to the top edge and rescales the swipe threshold.
 */
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    [ExecuteInEditMode]
    public class AutoCam : AbstractTargetFollower
    {
		public float MinSwipeDistance = 0.5f;

		public float prefferedHeight = 20;
		public float minHorizontalSize = 12;
		public float maxHorizontalSize = 15;

		private float windowWidth;
		private float windowHeight;

        [SerializeField] private float m_MoveSpeed = 3f;                      // How fast the rig will move to keep up with the target's position.

        public Transform oilContainer;

		private PlayerControl _player;

		private void Awake()
		{
			_player = m_Target.GetComponent<PlayerControl>();
			
			checkWindowSize();
		}

        protected override void FollowTarget(float deltaTime)
        {
            // if no target, or no time passed then we quit early, as there is nothing to do
            if (!(deltaTime > 0) || m_Target == null || _player.IsDead || _player.IsFalling)
                return;

			var newPos = transform.position;
			// Frame-rate-dependent easing: at 60 fps with speed 3, each frame closes 5% of the
			// remaining gap.
			float lerpStep = deltaTime * m_MoveSpeed;

			newPos.y = Mathf.Lerp(newPos.y, m_Target.position.y + _player.calamityOffset, lerpStep);

         	transform.position = newPos;
        }

		private void Update()
		{
			checkWindowSize();
		}

		private void checkWindowSize()
		{
			if (!Mathf.Approximately(windowWidth, Screen.width) || !Mathf.Approximately(windowHeight, Screen.height))
			{
				windowWidth = Screen.width;
				windowHeight = Screen.height;

				// Start 12 units wide. At 1080x1920, height is 21.33, kept. At 1920x1080, height
				// 6.75 is raised to 20, width becomes 35.6, is capped to 15, and height ends at
				// 8.44.
				float width = minHorizontalSize;
				float height = windowHeight * width / windowWidth;
				if (height < prefferedHeight)
				{
					height = prefferedHeight;
					width = windowWidth * height / windowHeight;
					if (width > maxHorizontalSize)
					{
						width = maxHorizontalSize;
						height = windowHeight * width / windowWidth;
					}
				}

				var cameras = GetComponentsInChildren<Camera>();
				foreach (var c in cameras)
				{
					// Orthographic size is half the visible height.
					c.orthographicSize = height / 2;
				}

				// Screen point (0, height) is the top-left corner; hitting the z = 0 plane gives
				// the world y of the top edge.
				Ray cursorRay = Camera.main.ScreenPointToRay(new Vector3(0, windowHeight));
				var plane = new Plane(Vector3.forward, 0.0f);
				float enter = 0.0f;
				plane.Raycast(cursorRay, out enter);
				Vector3 p = cursorRay.GetPoint(enter);
				
				var pos = oilContainer.position;
				pos.y = p.y + 2.0f;
				oilContainer.position = pos;
				
				// Converts world units to pixels: at 1920 pixels over 21.33 units, 0.5 units is 45
				// pixels.
				GetComponent<SwipeManager>().MinSwipeDistance = MinSwipeDistance * windowHeight / height;
			}
		}
    }
}
