// Stand-in for Unity's engine: rendering, audio and particles keep state only; nothing is drawn
// or heard. The camera projects orthographically; Texture2D writes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1; return id; }
		/// <summary>
		/// Any name gives a new shader here, so a name no shader has is never caught; Unity returns
		/// null for such a name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader s) { shader = s; }
		public Material(Material m) { shader = m.shader; mainTexture = m.mainTexture; color = m.color; foreach (var p in m.props) props[p.Key] = p.Value; }
		public void SetFloat(string n, float v) { props[Shader.PropertyToID(n)] = v; }
		public float GetFloat(string n) { return props.TryGetValue(Shader.PropertyToID(n), out var v) ? (float)v : 0; }
		public void SetColor(int id, Color c) { props[id] = c; }
		public void SetVector(int id, Vector4 v) { props[id] = v; }
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
	}

	public class Renderer : Component
	{
		[HostState] public Material sharedMaterial = new Material((Shader)null);
		Material instance;
		public Material material
		{
			get { if (instance == null) { instance = new Material(sharedMaterial); } return instance; }
			set { instance = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		[HostState] public Sprite sprite;
		[HostState] public Color color = Color.white;
	}
	public class MeshFilter : Component { }

	public enum TextureFormat { RGB24 }
	public enum RenderTextureFormat { ARGB32 }
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Copies nothing here; Unity reads pixels from the active render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// A real PNG of the texture's size; the pixels are blank (nothing is rendered).
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 3], 0, width * 3); }
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, width); WriteBE(ihdr, height); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		/// Width and height from a PNG header; false when the bytes are not a PNG.
		public bool LoadImage(byte[] data)
		{
			// Only the header is read and no pixels are decoded; Unity's LoadImage also accepts
			// JPG data, which this check turns away with false.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = ReadBE(data, 16); height = ReadBE(data, 20);
			return true;
		}
		static int ReadBE(byte[] d, int o) { return d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]; }
		static void WriteBE(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteBE(s, data.Length);
			var td = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
			Array.Copy(data, 0, td, 4, data.Length);
			s.Write(td, 0, td.Length);
			WriteBE(s, (int)Crc(td));
		}
		static uint Crc(byte[] d)
		{
			uint c = 0xffffffff;
			foreach (var b in d) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1; }
			return c ^ 0xffffffff;
		}
	}
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		internal static Sprite FromFile(string path)
		{
			var t = new Texture2D(0, 0);
			t.LoadImage(File.ReadAllBytes(path));
			return new Sprite { name = Path.GetFileNameWithoutExtension(path), texture = t };
		}
	}

	public class Camera : Behaviour
	{
		[HostState] public float orthographicSize = 5;
		public RenderTexture targetTexture;
		public static Camera main
		{
			get
			{
				var go = GameObject.FindGameObjectWithTag("MainCamera");
				return go ? go.GetComponent<Camera>() : null;
			}
		}
		/// <summary>
		/// Draws nothing here; Unity renders the camera's view when this is called.
		/// </summary>
		public void Render() { }
		/// Orthographic projection: the camera's view is 2*orthographicSize high, centred on it.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float ppu = Screen.height / (2 * orthographicSize);
			return new Vector3(Screen.width / 2f + l.x * ppu, Screen.height / 2f + l.y * ppu, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float ppu = Screen.height / (2 * orthographicSize);
			var l = new Vector3((s.x - Screen.width / 2f) / ppu, (s.y - Screen.height / 2f) / ppu, s.z);
			return transform.position + transform.rotation * l;
		}
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward); }
	}

	public class AudioClip : Object { public float length = 1; }
	public class AudioListener : Behaviour { public static float volume = 1; }
	public class AudioSource : Behaviour
	{
		[HostState] public AudioClip clip;
		[HostState] public Audio.AudioMixerGroup outputAudioMixerGroup;
		public bool isPlaying { get; private set; }
		public int playCount { get; private set; }
		public void Play() { isPlaying = true; playCount++; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { playCount++; }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Starts nothing here; Unity begins emitting particles.
		/// </summary>
		public void Play() { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
	public class AudioMixerSnapshot : Object
	{
		/// The snapshot the mixer is moving to (audio is state only).
		public static AudioMixerSnapshot current;
		/// <summary>
		/// The switch happens at once and the seconds are ignored; Unity blends to the snapshot
		/// over that time.
		/// </summary>
		public void TransitionTo(float seconds) { current = this; }
	}
}
