// Stand-in for Unity's engine: Time, Input (fed by the host), Screen, Application, PlayerPrefs
// (kept in a file), Debug (to the console), SceneManager, Resources, the script attributes, and
// the small types the scripts name: UnityException, Animator (hashes), ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale; time += deltaTime;
			frameCount++;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; fixedDeltaTime = 0.02f; }
	}

	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// Input as the host feeds it: one queued state per frame (touches, mouse, buttons, axes).
	public static class Input
	{
		public class FrameInput
		{
			public List<Touch> touches = new List<Touch>();
			public Vector3 mousePosition;
			public HashSet<string> buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
			public Dictionary<string, float> axes = new Dictionary<string, float>();
			public bool overUI;
		}
		static readonly Queue<FrameInput> queue = new Queue<FrameInput>();
		static FrameInput current = new FrameInput();
		static Vector3 lastMouse;

		/// Queues the input of the next frame (frames after the queue is empty have no input).
		public static void Feed(FrameInput f) { queue.Enqueue(f); }
		public static bool HasQueued { get { return queue.Count > 0; } }
		internal static void BeginFrame()
		{
			current = queue.Count > 0 ? queue.Dequeue() : new FrameInput { mousePosition = lastMouse };
			lastMouse = current.mousePosition;
		}
		internal static void Reset() { queue.Clear(); current = new FrameInput(); lastMouse = Vector3.zero; }
		internal static bool PointerOverUI { get { return current.overUI; } }

		public static int touchCount { get { return current.touches.Count; } }
		public static Touch[] touches { get { return current.touches.ToArray(); } }
		public static Touch GetTouch(int i) { return current.touches[i]; }
		public static Vector3 mousePosition { get { return current.mousePosition; } }
		// the host feeds touches only: the mouse is never pressed
		public static bool GetMouseButtonDown(int b) { return false; }
		public static bool GetMouseButtonUp(int b) { return false; }
		public static bool GetButtonDown(string n) { return current.buttonsDown.Contains(n); }
		public static bool GetButtonUp(string n) { return current.buttonsUp.Contains(n); }
		/// <summary>
		/// True only on frames whose input lists the button in buttonsDown, just as GetButtonDown
		/// is; Unity's GetButton stays true on every frame the button is held.
		/// </summary>
		public static bool GetButton(string n) { return current.buttonsDown.Contains(n); }
		public static float GetAxis(string n) { return current.axes.TryGetValue(n, out var v) ? v : 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 720 by 1280 until SetResolution, which ignores its fullscreen argument; Unity
		/// reports the real screen or window size.
		/// </summary>
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.towergame";
		public static string productName { get; set; } = "Tower";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isShowingSplashScreen { get; set; }
		public static int targetFrameRate { get; set; }
		static string dataPath;
		/// A setting: where PlayerPrefs and written files go (tests point it at a temp folder).
		public static string persistentDataPath
		{
			get { return dataPath ?? (dataPath = Path.Combine(Environment.CurrentDirectory, "data")); }
			set { dataPath = value; PlayerPrefs.Reload(); }
		}
		public static readonly List<string> openedUrls = new List<string>();
		/// <summary>
		/// Only records and logs the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
	}

	/// Kept in playerprefs.txt under persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(File_))
					foreach (var line in File.ReadAllLines(File_))
					{
						int i = line.IndexOf('\t');
						if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
					}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(File_, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
		static void Set(string k, string v) { Values[k] = v; Save(); }
		public static void SetInt(string k, int v) { Set(k, "i" + v); }
		public static void SetString(string k, string v) { Set(k, "s" + v); }
		public static int GetInt(string k, int d = 0) { return Values.TryGetValue(k, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : d; }
		public static string GetString(string k, string d = "") { return Values.TryGetValue(k, out var v) && v[0] == 's' ? v.Substring(1) : d; }
		public static bool HasKey(string k) { return Values.ContainsKey(k); }
		public static void DeleteKey(string k) { if (Values.Remove(k)) Save(); }
	}

	public static class Debug
	{
		/// Every line logged since the host last took them (the start prints them).
		public static readonly List<string> lines = new List<string>();
		public static bool echo = true;
		static void Write(string s) { lines.Add(s); if (echo) Console.WriteLine(s); }
		public static void Log(object m) { Write(m?.ToString() ?? "Null"); }
		public static void LogError(object m) { Host.Errors.Add(m?.ToString()); Write("Error: " + m); }
		public static void LogException(Exception e) { Host.Errors.Add(e.ToString()); Write("Exception: " + e); }
	}

	public class UnityException : Exception { public UnityException(string message) : base(message) { } }

	public class Animator : Behaviour
	{
		/// <summary>
		/// string.GetHashCode may give other numbers on another run of the .NET runtime, while
		/// Unity's StringToHash gives a name the same number every time.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }
	}

	public class ScriptableObject : Object { }

	/// Loads image files found below a Resources folder (next to the running program) as sprites.
	public static class Resources
	{
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(root, path);
			// Any type but Sprite gives an empty array, where Unity's LoadAll returns assets of
			// any type.
			if (typeof(T) != typeof(Sprite) || !Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir, "*.png").OrderBy(f => f)
				.Select(f => (T)(Object)Sprite.FromFile(f)).ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// Rebuilds the scene from the start's composition at the end of the frame; objects kept
		/// with DontDestroyOnLoad stay.
		public static void LoadScene(int index) { Host.RequestSceneLoad(); }
	}
}
