// Stand-in for Unity's engine: objects, components, the transform hierarchy and Instantiate.
// Not the engine: only what the game's scripts call, run by the frame loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// HideFlags has no members in this stub, unlike Unity's, which defines None, HideInHierarchy,
	/// DontSave and other values.
	/// </summary>
	[Flags] public enum HideFlags { }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		string _name;
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags;

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Only the one-argument Instantiate exists in this stub; Unity also has overloads taking a
		/// position, a rotation and a parent.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t) { if (o) Host.ScheduleDestroy(o, t); }
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in Host.AllObjects()) if (go.activeInHierarchy) { var c = go.GetComponent<T>(); if (c) return c; }
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal readonly HashSet<string> extraTags = new HashSet<string>();
		bool _active = true;
		public int layer;
		string _tag = "Untagged";
		/// <summary>
		/// This stub accepts any string as a tag, and CompareTag only compares strings. Unity
		/// throws when a tag that is not defined in the project is set, and logs an error when
		/// CompareTag is given one.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, false, typeof(Transform)) { }
		public GameObject(string name, params Type[] types) : this(name, false, types) { }
		internal GameObject(string name, bool rect, params Type[] types)
		{
			this.name = name;
			bool wantsRect = rect || types.Contains(typeof(RectTransform));
			transform = wantsRect ? new RectTransform() : new Transform();
			transform.Attach(this);
			components.Add(transform);
			Host.Register(this);
			foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_active == value || destroyed) return;
			bool was = activeInHierarchy;
			_active = value;
			Host.ActivationChanged(this, was);
		}

		public bool CompareTag(string t) { return _tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.Attach(this);
			components.Add(c);
			// Only the first type named by a RequireComponent is added here. Unity's
			// RequireComponent can name up to three types and adds each of them.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Host.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool inactive, List<T> list)
		{
			if (!inactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents<T>());
			foreach (var ch in go.transform.children) Collect(ch.gameObject, inactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var parts = path.TrimStart('/').Split('/');
			foreach (var go in Host.AllObjects())
			{
				if (go.transform.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
				var t = parts.Length > 1 ? go.transform.Find(string.Join("/", parts.Skip(1))) : go.transform;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			if (parts.Length == 1)
				foreach (var go in Host.AllObjects()) if (go.name == path && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in Host.AllObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}

		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Messages.Call(mb, method, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
			foreach (var ch in transform.children.ToArray()) ch.gameObject.BroadcastMessage(method, value, options);
		}
	}

	public class Component : Object
	{
		GameObject _go;
		internal void Attach(GameObject go) { _go = go; }
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		public override string name { get { return _go.name; } set { _go.name = value; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public bool CompareTag(string t) { return _go.CompareTag(t); }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
		public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { _go.SendMessage(m, v, o); }
		/// <summary>
		/// Component.BroadcastMessage here takes only a method name and options. Unity's also takes
		/// an optional argument to pass to the receivers.
		/// </summary>
		public void BroadcastMessage(string m, SendMessageOptions o) { _go.BroadcastMessage(m, null, o); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Host.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;
		public void Invoke(string method, float time) { Host.AddInvoke(this, method, time, -1); }
		public void InvokeRepeating(string method, float time, float rate) { Host.AddInvoke(this, method, time, rate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string method) { Host.CancelInvoke(this, method); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			var wp = position; var wr = rotation; var ws = lossyScale;
			bool was = gameObject.activeInHierarchy;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Host.ActivationChanged(gameObject, was);
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { var w = localRotation * Vector3.Scale(localScale, p) + localPosition; return _parent == null ? w : _parent.TransformPoint(w); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var l = _parent == null ? p : _parent.InverseTransformPoint(p);
			l = Quaternion.Inverse(localRotation) * (l - localPosition);
			return new Vector3(Div(l.x, localScale.x), Div(l.y, localScale.y), Div(l.z, localScale.z));
		}
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void LookAt(Vector3 target, Vector3 worldUp) { var d = target - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp); }

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		/// <summary>
		/// These are plain, independent fields in this stub: anchoredPosition is just
		/// localPosition, and rect comes from sizeDelta and pivot alone. In Unity,
		/// anchoredPosition, sizeDelta, offsetMin and offsetMax are all measured against the
		/// anchors, and changing one updates the others.
		/// </summary>
		[HostState] public Vector2 sizeDelta, offsetMin, offsetMax;
		[HostState] public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}

	/// Unity's Instantiate: new components, serialised fields copied, references into the copy remapped.
	static class Cloner
	{
		public static Object Clone(Object original, Transform parent)
		{
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Host.BeginLoad();
			GameObject copy;
			try
			{
				copy = CloneTree(srcGo, map);
				copy.name = srcGo.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component sc) CopyFields(sc, pair.Value, map);
				if (parent != null) copy.transform.SetParent(parent, false);
			}
			finally { Host.EndLoad(); }
			Host.Awaken(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform);
			go.tag = src.tag; go.layer = src.layer; go.hideFlags = src.hideFlags;
			go.extraTags.UnionWith(src.extraTags);
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType());
				nc.Attach(go);
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var ch in src.transform.children)
				CloneTree(ch.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Fields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var f)) return f;
			var list = new List<FieldInfo>();
			for (var bt = t; bt != null && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
			{
				bool stub = bt.Assembly == typeof(Object).Assembly;
				foreach (var fi in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (fi.IsInitOnly || fi.IsNotSerialized || !Serialisable(fi.FieldType)) continue;
					if (stub ? fi.GetCustomAttribute<HostStateAttribute>() == null
						: !(fi.IsPublic || fi.GetCustomAttribute<SerializeField>() != null)) continue;
					list.Add(fi);
				}
			}
			return fieldCache[t] = list.ToArray();
		}

		/// The field types Unity serialises: no dictionaries, delegates, DateTime or plain classes.
		static bool Serialisable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialisable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && (t.IsSerializable || (t.IsValueType && t.Assembly == typeof(Object).Assembly));
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Transform st)
			{
				var dt = (Transform)dst;
				dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			}
			if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
			foreach (var fi in Fields(src.GetType()))
				fi.SetValue(dst, CopyValue(fi.GetValue(src), fi.FieldType, map));
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map));
				return nl;
			}
			if (v is Events.UnityEventBase ev) return ev.CloneFor(map);
			if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = Activator.CreateInstance(t);
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var fi in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!fi.IsNotSerialized && !fi.IsInitOnly && Serialisable(fi.FieldType) && (fi.IsPublic || fi.GetCustomAttribute<SerializeField>() != null))
							fi.SetValue(n, CopyValue(fi.GetValue(v), fi.FieldType, map));
				return n;
			}
			return v;
		}
	}

	/// Marks stand-in fields that Unity would serialise (so Instantiate copies them).
	[AttributeUsage(AttributeTargets.Field)] public class HostStateAttribute : Attribute { }

	/// Calls a behaviour's message method (Awake, Update, OnTriggerEnter...) by name, as Unity does.
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		internal static MethodInfo[] Find(Type t, string name)
		{
			if (cache.TryGetValue((t, name), out var m)) return m;
			var list = new List<MethodInfo>();
			for (var bt = t; bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
				list.AddRange(bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == mi.GetBaseDefinition())));
			return cache[(t, name)] = list.ToArray();
		}
		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			var ms = Find(mb.GetType(), name);
			if (ms.Length == 0) return false;
			var mi = ms.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? ms[0];
			object[] args = mi.GetParameters().Length == 0 ? null : new[] { arg };
			object ret;
			try { ret = mi.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
			if (ret is IEnumerator en) mb.StartCoroutine(en);
			return true;
		}
	}
}
