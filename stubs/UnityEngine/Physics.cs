// Stand-in for Unity's engine: plain physics. Axis-aligned boxes and spheres, gravity and
// velocity for non-kinematic bodies stopped by solid colliders, Linecast, the layer collision
// matrix and the trigger and collision messages. No rotation dynamics, no friction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// This stub's ForceMode has only Impulse and VelocityChange. Unity's also has Force and
	/// Acceleration, and AddForce in Unity defaults to Force.
	/// </summary>
	public enum ForceMode { Impulse, VelocityChange }
	/// <summary>
	/// Unity's QueryTriggerInteraction also has Collide; this stub has only UseGlobal and Ignore.
	/// </summary>
	public enum QueryTriggerInteraction { UseGlobal, Ignore }
	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		[HostState] public Vector3 velocity, angularVelocity;
		[HostState] public bool isKinematic, useGravity = true;
		[HostState] public float mass = 1;
		[HostState] public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// MovePosition sets the transform at once in this stub, while Unity moves the body to the
		/// position during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		/// Forces wait for the next physics step, as in the engine: setting velocity before it keeps them.
		internal Vector3 pendingVelocity;
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (!isKinematic) pendingVelocity += mode == ForceMode.Impulse ? f / mass : f;
		}
	}

	public class Collider : Component
	{
		[HostState] public bool enabled = true;
		[HostState] public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var b = t.GetComponent<Rigidbody>(); if (b) return b; } return null; }
		}
		protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		protected virtual Vector3 LocalSize { get { return Vector3.one; } }
		/// World axis-aligned bounds of the (possibly rotated, scaled) local box.
		public Bounds bounds
		{
			get
			{
				var s = Vector3.Scale(LocalSize, transform.lossyScale) / 2;
				var r = transform.rotation;
				Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
				var e = new Vector3(
					Math.Abs(ax.x * s.x) + Math.Abs(ay.x * s.y) + Math.Abs(az.x * s.z),
					Math.Abs(ax.y * s.x) + Math.Abs(ay.y * s.y) + Math.Abs(az.y * s.z),
					Math.Abs(ax.z * s.x) + Math.Abs(ay.z * s.y) + Math.Abs(az.z * s.z));
				return new Bounds(transform.TransformPoint(LocalCenter), e * 2);
			}
		}
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}
	public class BoxCollider : Collider
	{
		[HostState] public Vector3 center, size = Vector3.one;
		protected override Vector3 LocalCenter { get { return center; } }
		protected override Vector3 LocalSize { get { return size; } }
	}
	public class SphereCollider : Collider
	{
		[HostState] public Vector3 center;
		[HostState] public float radius = 0.5f;
		protected override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// A sphere collides here as a box whose side is twice the radius, scaled on each axis.
		/// Unity uses a true sphere whose radius is scaled by the largest axis of the lossy scale.
		/// </summary>
		protected override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider, otherCollider;
	}
	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider.gameObject; } }
	}
	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		const float Skin = 0.005f;

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		/// The enabled colliders of active objects; bodies, when given, gets their active bodies in the same pass.
		static List<Collider> LiveColliders(List<Rigidbody> bodies = null)
		{
			var list = new List<Collider>();
			foreach (var go in Host.AllObjects())
				if (go.activeInHierarchy)
				{
					foreach (var c in go.GetComponents<Collider>()) if (c.enabled) list.Add(c);
					bodies?.AddRange(go.GetComponents<Rigidbody>());
				}
			return list;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			return Linecast(start, end, out _, layerMask, q);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var d = end - start;
			return Raycast(new Ray(start, d), out hit, d.magnitude, layerMask, q);
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			hit = default(RaycastHit);
			float best = float.PositiveInfinity;
			foreach (var c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
				// Rays here hit each collider's world axis-aligned bounding box, not its actual
				// shape as in Unity.
				if (c.bounds.IntersectRay(ray, out float dist) && dist <= maxDistance && dist < best)
				{
					best = dist;
					hit = new RaycastHit { collider = c };
				}
			}
			return hit.collider != null;
		}

		static bool CanTouch(Collider a, Collider b)
		{
			if (a.gameObject == b.gameObject) return false;
			var ba = a.attachedRigidbody; var bb = b.attachedRigidbody;
			if (ba == null && bb == null) return false;
			if (ba != null && ba == bb) return false;
			return !ignored.Contains((a.gameObject.layer, b.gameObject.layer));
		}
		static bool Solid(Collider a, Collider b)
		{
			if (a.isTrigger || b.isTrigger) return false;
			var ba = a.attachedRigidbody; var bb = b.attachedRigidbody;
			return (ba != null && !ba.isKinematic) || (bb != null && !bb.isKinematic);
		}

		/// One fixed step: move the non-kinematic bodies, then send the enter and exit messages.
		internal static void Step(float dt)
		{
			// every active body moves, with or without live colliders
			var bodies = new List<Rigidbody>();
			var colliders = LiveColliders(bodies);
			foreach (var body in bodies)
			{
				var pending = body.pendingVelocity;
				body.pendingVelocity = Vector3.zero;
				if (body.isKinematic || body.destroyed) continue;
				body.velocity += pending;
				if (body.useGravity) body.velocity += gravity * dt;
				var fc = body.constraints;
				var v = body.velocity;
				if ((fc & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((fc & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((fc & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				var own = colliders.Where(c => c.attachedRigidbody == body && !c.isTrigger).ToList();
				for (int axis = 0; axis < 3; axis++)
				{
					float delta = v[axis] * dt;
					if (delta == 0) continue;
					foreach (var mine in own)
						foreach (var other in colliders)
						{
							if (other.isTrigger || other.attachedRigidbody == body || !CanTouch(mine, other)) continue;
							var a = mine.bounds; var b = other.bounds;
							if (!Overlap(a, b, axis, Skin)) continue;
							float gap = delta > 0 ? b.min[axis] - a.max[axis] : b.max[axis] - a.min[axis];
							if (delta > 0 && gap >= -Skin && gap < delta) { delta = Math.Max(gap, 0); v[axis] = 0; }
							else if (delta < 0 && gap <= Skin && gap > delta) { delta = Math.Min(gap, 0); v[axis] = 0; }
						}
					var p = body.position; p[axis] += delta; body.position = p;
				}
				body.velocity = v;
			}
			SendContacts(colliders);
		}
		// Overlap on the two axes other than the moving one.
		static bool Overlap(Bounds a, Bounds b, int axis, float skin)
		{
			for (int i = 0; i < 3; i++)
				if (i != axis && (a.max[i] <= b.min[i] + skin || b.max[i] <= a.min[i] + skin)) return false;
			return true;
		}
		static bool Touch(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++) if (a.max[i] < b.min[i] - Skin * 2 || b.max[i] < a.min[i] - Skin * 2) return false;
			return true;
		}

		static void SendContacts(List<Collider> colliders)
		{
			var now = new HashSet<(Collider, Collider)>();
			var withBody = colliders.Where(c => c.attachedRigidbody != null).ToList();
			foreach (var a in withBody)
				foreach (var b in colliders)
				{
					if (a == b || !CanTouch(a, b)) continue;
					var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
					if (now.Contains(key) || !Touch(a.bounds, b.bounds)) continue;
					if (!a.isTrigger && !b.isTrigger && !Solid(a, b)) continue;
					now.Add(key);
				}
			foreach (var pair in now) if (!touching.Contains(pair)) Enter(pair.Item1, pair.Item2);
			foreach (var pair in touching) if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Exit(pair.Item1, pair.Item2);
			touching = now;
		}

		static void Send(Collider c, string message, object arg)
		{
			var targets = new List<GameObject> { c.gameObject };
			var body = c.attachedRigidbody;
			if (body != null && body.gameObject != c.gameObject) targets.Add(body.gameObject);
			foreach (var go in targets)
				foreach (var mb in go.GetComponents<MonoBehaviour>())
					if (!mb.destroyed && go.activeInHierarchy) Messages.Call(mb, message, arg);
		}
		static Collision Make(Collider self, Collider other)
		{
			var point = (self.bounds.center + other.bounds.center) / 2;
			return new Collision
			{
				collider = other, rigidbody = other.attachedRigidbody,
				contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other } }
			};
		}
		static void Enter(Collider a, Collider b)
		{
			if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerEnter", b); if (b.Live && a.Live) Send(b, "OnTriggerEnter", a); }
			else { var ca = Make(a, b); var cb = Make(b, a); Send(a, "OnCollisionEnter", ca); if (b.Live) Send(b, "OnCollisionEnter", cb); }
		}
		static void Exit(Collider a, Collider b)
		{
			if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
			else { Send(a, "OnCollisionExit", Make(a, b)); Send(b, "OnCollisionExit", Make(b, a)); }
		}
		internal static void Reset() { touching.Clear(); }
	}

	// 2D physics exists for ObjectOnFloor only.
	public class Collider2D : Behaviour { }
	public class Collision2D { public Collider2D collider; public GameObject gameObject { get { return collider.gameObject; } } public Transform transform { get { return collider.transform; } } }
	public static class Physics2D
	{
		public static readonly List<(Collider2D, Collider2D)> ignoredPairs = new List<(Collider2D, Collider2D)>();
		/// <summary>
		/// This stub only adds or removes the pair in the order given. Unity ignores or restores
		/// collisions between the two colliders whichever order they are passed in.
		/// </summary>
		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) { if (ignore) ignoredPairs.Add((a, b)); else ignoredPairs.Remove((a, b)); }
	}
}
