// Stand-in for Unity's engine: the host's side. Scene loading, the lifecycle (Awake, OnEnable,
// Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy), Invoke, coroutines, deferred
// Destroy and the frame loop that the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<GameObject> assets = new HashSet<GameObject>();
		static int loading;
		static Action composeScene;
		static bool sceneLoadPending;
		static float fixedAccumulator;
		public static readonly List<string> Errors = new List<string>();

		class InvokeEntry { public MonoBehaviour mb; public string method; public float at, rate; }
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		class Routine { public MonoBehaviour mb; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public Func<bool> wait; public Coroutine handle; }
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(Object o, float at)> pendingDestroy = new List<(Object, float)>();

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed && !IsAsset(o)).ToArray(); }
		static bool IsAsset(GameObject go) { return assets.Count > 0 && assets.Contains(go.transform.root.gameObject); }

		/// Marks a composed object as a prefab (an asset): it is never awoken, updated or found.
		public static T MakeAsset<T>(T o) where T : Object
		{
			var go = o as GameObject ?? ((Component)(Object)o).gameObject;
			assets.Add(go.transform.root.gameObject);
			return o;
		}

		internal static void BeginLoad() { loading++; }
		internal static void EndLoad() { loading--; }

		/// Sets the scene's composition (what the scene file would hold) and loads it.
		public static void LoadScene(Action compose)
		{
			composeScene = compose;
			DoLoadScene();
		}
		internal static void RequestSceneLoad() { sceneLoadPending = true; }
		static void DoLoadScene()
		{
			sceneLoadPending = false;
			// prefabs are assets: they outlive scene loads
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !IsAsset(go)) DestroyNow(go);
			int first = objects.Count;
			loading++;
			try { composeScene?.Invoke(); }
			finally { loading--; }
			foreach (var go in objects.Skip(first).ToArray())
				if (go.transform.parent == null && !IsAsset(go)) Awaken(go);
		}

		/// Forgets everything an app restart would (objects, timers, time, input, loaded prefs).
		public static void Reset()
		{
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); Physics.Reset(); Debug.lines.Clear(); assets.Clear(); invokes.Clear(); routines.Clear(); pendingDestroy.Clear(); Errors.Clear();
			composeScene = null; sceneLoadPending = false; fixedAccumulator = 0; loading = 0;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); LeanTween.reset();
		}

		static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
		{
			return go.components.OfType<MonoBehaviour>().ToArray();
		}

		internal static void Awaken(GameObject go)
		{
			if (loading > 0 || go.destroyed || !go.activeInHierarchy || IsAsset(go)) return;
			foreach (var mb in Behaviours(go)) Wake(mb);
			foreach (var ch in go.transform.children.ToArray()) Awaken(ch.gameObject);
		}

		/// Awake once, then OnEnable when enabled, while the object stays active.
		static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
			if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Messages.Call(mb, "OnEnable"); }
		}

		static void Disable(GameObject go)
		{
			foreach (var mb in Behaviours(go)) DisableBehaviour(mb);
			foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Disable(ch.gameObject);
		}
		static void DisableBehaviour(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Messages.Call(mb, "OnDisable");
			if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb);
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (loading > 0 || IsAsset(go)) return;
			bool now = go.activeInHierarchy;
			if (!wasActive && now) Awaken(go);
			else if (wasActive && !now) Disable(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (loading > 0 || !(c is MonoBehaviour mb) || IsAsset(c.gameObject)) return;
			Wake(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Wake(mb);
			else DisableBehaviour(mb);
		}

		internal static void ScheduleDestroy(Object o, float t) { pendingDestroy.Add((o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) Disable(go);
				DestroyTree(go);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					DisableBehaviour(mb);
					if (mb.awoken) Messages.Call(mb, "OnDestroy");
					StopCoroutines(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
			foreach (var mb in Behaviours(go))
			{
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
				StopCoroutines(mb);
			}
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
			assets.Remove(go);
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method)); }

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
		{
			var r = new Routine { mb = mb, handle = new Coroutine() };
			r.stack.Push(e);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}
		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var r in routines.Where(r => r.mb == (object)mb).ToArray())
			{ r.handle.done = true; routines.Remove(r); }
		}

		static void Advance(Routine r)
		{
			while (true)
			{
				if (r.wait != null && !r.wait()) return;
				r.wait = null;
				if (r.stack.Count == 0 || r.mb.destroyed) { r.handle.done = true; routines.Remove(r); return; }
				var top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); r.handle.done = true; routines.Remove(r); return; }
				if (!more) { r.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) { float at = Time.time + w.seconds; r.wait = () => Time.time >= at; }
				else if (y is CustomYieldInstruction cy) r.wait = () => !cy.keepWaiting;
				else if (y is Coroutine co) r.wait = () => co.done;
				else { int frame = Time.frameCount; r.wait = () => Time.frameCount > frame; }
				return;
			}
		}

		/// <summary>
		/// Behaviours get each message in the order their objects were registered and then in
		/// component order; no script execution order setting is read, unlike in Unity.
		/// </summary>
		static void Each(string message, Func<MonoBehaviour, bool> when)
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || IsAsset(go)) continue;
				foreach (var mb in Behaviours(go))
					if (!mb.destroyed && mb.enabled && mb.awoken && go.activeInHierarchy && when(mb)) Messages.Call(mb, message);
			}
		}

		/// One frame of dt seconds (real time): Start, FixedUpdate and physics, Update, Invoke,
		/// coroutines, tweens, LateUpdate, then the end-of-frame destroys and scene load.
		public static void Frame(float dt = 1f / 60)
		{
			Input.BeginFrame();
			Time.Advance(dt);
			Each("Start", mb => { if (mb.started) return false; mb.started = true; return true; });
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			// The number of steps has no cap: a 1 second frame with fixedDeltaTime 0.02 runs 50
			// FixedUpdate and physics steps, where Unity limits one frame's catch-up by
			// Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate", mb => mb.started);
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			Each("Update", mb => mb.started);
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || i.at > Time.time) continue;
				if (i.mb.destroyed) { invokes.Remove(i); continue; }
				if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
				Messages.Call(i.mb, i.method);
			}
			foreach (var r in routines.ToArray()) if (routines.Contains(r)) Advance(r);
			LeanTween.update();
			Each("LateUpdate", mb => mb.started);
			foreach (var d in pendingDestroy.ToArray())
				if (d.at <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.o); }
			if (sceneLoadPending) DoLoadScene();
		}

		/// Runs frames of dt until the given seconds of real time have passed.
		public static void Run(float seconds, float dt = 1f / 60)
		{
			for (float t = 0; t < seconds - 1e-5f; t += dt) Frame(dt);
		}

		/// Calls OnApplicationQuit on every behaviour, as Unity does when the player quits.
		public static void Quit() { Each("OnApplicationQuit", mb => true); PlayerPrefs.Save(); }
	}

	public sealed class Coroutine { internal bool done; }
	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}
}
