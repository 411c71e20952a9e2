// Replacement for the LeanTween tweening library (outside code that no registry serves): real
// tweens advanced once a frame by the host's loop. Only the calls the game makes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only linear and easeInCirc exist in this stub; LeanTween's own LeanTweenType has many more ease
/// types, such as easeOutQuad.
/// </summary>
public enum LeanTweenType { linear, easeInCirc }

public class LTDescr
{
	internal enum Kind { MoveLocal, MoveLocalX, MoveLocalY, MoveLocalZ, Scale, ScaleY, RotateY, Alpha, Value, Color, Call }
	static int nextId;
	public int id { get; private set; }
	internal Kind kind;
	internal GameObject target;
	internal Vector3 from, to;
	internal Color fromColor, toColor;
	internal bool started, recursive, ignoreTimeScale;
	internal float time, passed;
	public float delay;
	internal int loopsLeft;      // legs or repeats still to run after this one; -1 forever
	internal bool pingPong, reversed;
	internal LeanTweenType ease = LeanTweenType.linear;
	public Action onComplete;
	internal Action<float> onUpdateFloat;
	internal Action<Color> onUpdateColor;

	internal LTDescr(Kind kind, GameObject target, float time)
	{
		id = ++nextId; this.kind = kind; this.target = target; this.time = time;
	}

	public LTDescr setDelay(float d) { delay = d; return this; }
	public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
	/// -1 (the default) loops forever; n goes there and back n times.
	public LTDescr setLoopPingPong(int loops = -1) { pingPong = true; loopsLeft = loops < 0 ? -1 : loops * 2 - 1; return this; }
	/// Runs n times in all; a delayed call calls back every time.
	public LTDescr setRepeat(int repeat) { pingPong = false; loopsLeft = repeat < 0 ? -1 : repeat - 1; return this; }
	public LTDescr setIgnoreTimeScale(bool v) { ignoreTimeScale = v; return this; }
	public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
	public LTDescr setOnUpdate(Action<float> a) { onUpdateFloat = a; return this; }
	public LTDescr setRecursive(bool v) { recursive = v; return this; }

	IEnumerable<object> AlphaTargets()
	{
		var gos = recursive ? target.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject) : new[] { target };
		foreach (var g in gos)
		{
			foreach (var gr in g.GetComponents<Graphic>()) yield return gr;
			foreach (var r in g.GetComponents<Renderer>()) yield return r;
		}
	}

	void Begin()
	{
		started = true;
		var t = target ? target.transform : null;
		switch (kind)
		{
			case Kind.MoveLocal: from = t.localPosition; break;
			case Kind.MoveLocalX: from.x = t.localPosition.x; break;
			case Kind.MoveLocalY: from.x = t.localPosition.y; break;
			case Kind.MoveLocalZ: from.x = t.localPosition.z; break;
			case Kind.Scale: from = t.localScale; break;
			case Kind.ScaleY: from.x = t.localScale.y; break;
			case Kind.RotateY: from.x = t.localEulerAngles.y; break;
			case Kind.Alpha:
				var first = AlphaTargets().FirstOrDefault();
				from.x = first is Graphic g ? g.color.a : first is Renderer r ? r.material.color.a : 1;
				break;
		}
	}

	float Eased(float r)
	{
		switch (ease)
		{
			case LeanTweenType.easeInCirc: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - r * r));
			default: return r;
		}
	}

	void Apply(float ratio)
	{
		float e = Eased(reversed ? 1 - ratio : ratio);
		var v = Vector3.LerpUnclamped(from, to, e);
		var t = target ? target.transform : null;
		switch (kind)
		{
			case Kind.MoveLocal: t.localPosition = v; break;
			case Kind.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
			case Kind.MoveLocalY: t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z); break;
			case Kind.MoveLocalZ: t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v.x); break;
			case Kind.Scale: t.localScale = v; break;
			case Kind.ScaleY: t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z); break;
			case Kind.RotateY: var ea = t.localEulerAngles; t.localEulerAngles = new Vector3(ea.x, v.x, ea.z); break;
			case Kind.Alpha:
				foreach (var o in AlphaTargets())
				{
					if (o is Graphic g) { var c = g.color; c.a = v.x; g.color = c; }
					else if (o is Renderer r) { var c = r.material.color; c.a = v.x; r.material.color = c; }
				}
				break;
			case Kind.Value: onUpdateFloat?.Invoke(v.x); break;
			case Kind.Color:
				var col = Color.Lerp(fromColor, toColor, e);
				onUpdateColor?.Invoke(col);
				break;
		}
		if (kind != Kind.Value && kind != Kind.Color) onUpdateFloat?.Invoke(e);
	}

	/// Advances by dt; true when the tween has ended.
	internal bool Step(float dt)
	{
		// a tween or delayed call whose object was destroyed is dropped; a call without one runs
		if (!target && (kind != Kind.Call || !ReferenceEquals(target, null))) return true;
		if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
		if (!started) Begin();
		passed += dt;
		while (true)
		{
			if (passed < time) { if (kind != Kind.Call) Apply(passed / time); return false; }
			if (kind != Kind.Call) Apply(1);
			if (loopsLeft == 0) { onComplete?.Invoke(); return true; }
			if (kind == Kind.Call) onComplete?.Invoke();
			if (loopsLeft > 0) loopsLeft--;
			passed -= time;
			if (pingPong) reversed = !reversed;
			if (time <= 0) { if (loopsLeft < 0) return false; continue; }
		}
	}
}

/// <summary>
/// LeanTween itself is a MonoBehaviour that makes its own GameObject and steps its tweens from
/// Unity's Update; this static class steps nothing until update is called.
/// </summary>
public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	/// Called by the host once a frame, after Update.
	public static void update()
	{
		foreach (var t in tweens.ToArray())
		{
			if (!tweens.Contains(t)) continue;
			float dt = t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			bool done;
			try { done = t.Step(dt); }
			catch (Exception e) { Debug.LogException(e); done = true; }
			if (done) tweens.Remove(t);
		}
	}
	public static void reset() { tweens.Clear(); }

	static LTDescr Add(LTDescr d) { tweens.Add(d); return d; }
	static LTDescr Add(LTDescr.Kind k, GameObject go, Vector3 to, float time) { return Add(new LTDescr(k, go, time) { to = to }); }
	static LTDescr Add(LTDescr.Kind k, GameObject go, float to, float time) { return Add(k, go, new Vector3(to, 0, 0), time); }

	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.MoveLocal, go, to, time); }
	public static LTDescr moveLocalX(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalX, go, to, time); }
	public static LTDescr moveLocalY(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, go, to, time); }
	public static LTDescr moveLocalZ(GameObject go, float to, float time) { return Add(LTDescr.Kind.MoveLocalZ, go, to, time); }
	public static LTDescr moveY(RectTransform rt, float to, float time) { return Add(LTDescr.Kind.MoveLocalY, rt.gameObject, to, time); }
	public static LTDescr scale(GameObject go, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, go, to, time); }
	public static LTDescr scale(RectTransform rt, Vector3 to, float time) { return Add(LTDescr.Kind.Scale, rt.gameObject, to, time); }
	public static LTDescr scaleY(GameObject go, float to, float time) { return Add(LTDescr.Kind.ScaleY, go, to, time); }
	public static LTDescr rotateY(GameObject go, float to, float time) { return Add(LTDescr.Kind.RotateY, go, to, time); }
	public static LTDescr alpha(RectTransform rt, float to, float time) { return Add(LTDescr.Kind.Alpha, rt.gameObject, to, time); }
	public static LTDescr value(GameObject go, float from, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Value, go, time) { from = new Vector3(from, 0, 0), to = new Vector3(to, 0, 0) });
	}
	public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time) { return value(go, from, to, time).setOnUpdate(onUpdate); }
	public static LTDescr value(GameObject go, Action<Color> onUpdate, Color from, Color to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Color, go, time) { fromColor = from, toColor = to, onUpdateColor = onUpdate });
	}
	public static LTDescr delayedCall(float delay, Action callback) { return delayedCall(null, delay, callback); }
	public static LTDescr delayedCall(GameObject go, float delay, Action callback)
	{
		return Add(new LTDescr(LTDescr.Kind.Call, go, delay) { onComplete = callback });
	}

	public static void cancel(GameObject go) { cancel(go, false); }
	public static void cancel(GameObject go, bool callOnComplete)
	{
		foreach (var t in tweens.Where(t => t.target == (object)go && go != null).ToArray())
		{
			tweens.Remove(t);
			if (callOnComplete) t.onComplete?.Invoke();
		}
	}
	public static void cancel(int id) { tweens.RemoveAll(t => t.id == id); }
	public static bool isTweening(GameObject go) { return go != null && tweens.Any(t => t.target == (object)go); }
	public static bool isTweening(int id) { return tweens.Any(t => t.id == id); }
}
