// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// state only (text, colour, sprite, interactable), button clicks invoked by the host, and
// UnityEvent listener lists.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 a);
	public delegate void UnityAction<T0, T1>(T0 a, T1 b);

	/// Listener lists. Instantiate copies them with targets inside the copied hierarchy remapped.
	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();
		public void RemoveAllListeners() { listeners.Clear(); }
		internal object CloneFor(Dictionary<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (var d in listeners)
				copy.listeners.Add(d.Target != null && map.TryGetValue(d.Target, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, d.Method) : d);
			return copy;
		}
		protected void Call(params object[] args)
		{
			foreach (var d in listeners.ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
		}
	}
	[Serializable] public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction a) { listeners.Add(a); }
		public void RemoveListener(UnityAction a) { listeners.Remove(a); }
		public void Invoke() { Call(); }
	}
	/// <summary>
	/// This event type has no AddListener or RemoveListener here, unlike Unity's
	/// UnityEvent&lt;T0&gt;.
	/// </summary>
	[Serializable] public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 a) { Call(a); }
	}
	[Serializable] public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> a) { listeners.Add(a); }
		public void RemoveListener(UnityAction<T0, T1> a) { listeners.Remove(a); }
		public void Invoke(T0 a, T1 b) { Call(a, b); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position, pressPosition;
		public PointerEventData(EventSystem es) { }
	}
	public class UIBehaviour : MonoBehaviour { }
	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;
		public static EventSystem current
		{
			get { if (!_current) _current = FindObjectOfType<EventSystem>(); return _current; }
			set { _current = value; }
		}
		/// True when the host says the pointer is over a UI element this frame.
		public bool IsPointerOverGameObject() { return Input.PointerOverUI; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[HostState] public Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
	public class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic
	{
		[HostState] public Sprite sprite;
	}
	public class RawImage : MaskableGraphic
	{
		[HostState] public Texture texture;
		[HostState] public Rect uvRect = new Rect(0, 0, 1, 1);
	}
	public class Text : MaskableGraphic
	{
		[HostState] public string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Selectable : UIBehaviour
	{
		[HostState] public bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		[HostState] public Graphic targetGraphic;
		public bool IsInteractable() { return m_Interactable && enabled; }
	}
	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[HostState] public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		/// A click reaches the listeners only on an active, enabled and interactable button.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// No pointer button is checked here; Unity's Button responds only to the left button.
			if (!isActiveAndEnabled || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}
	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[HostState] public ToggleEvent onValueChanged = new ToggleEvent();
		[HostState] public bool m_IsOn;
		public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
	}
	public class Scrollbar : Selectable { }
	public class ScrollRect : UIBehaviour
	{
		[HostState] public RectTransform content;
		[HostState] public Scrollbar verticalScrollbar;
		[HostState] public float verticalNormalizedPosition = 1;
	}
}
