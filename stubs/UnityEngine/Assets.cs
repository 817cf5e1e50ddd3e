// Stand-in for the Unity engine (UnityEngine): camera, animator, audio, textures and sprites, the asset
// bundle (a folder), Resources, PlayerPrefs (a file), WWW (real HTTP) and the Android Java bridge (prints).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Unity maps the point through the camera's position and projection; this only shifts x
		/// and y by half the fixed screen size, so (667, 375, 10) gives (0, 0, 10).
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> _values = new Dictionary<string, int>();
		readonly List<string[]> _events = new List<string[]>();

		/// <summary>An animation event: <paramref name="method"/> is sent to this object <paramref name="seconds"/> after <paramref name="parameter"/> is set.</summary>
		public void AddEvent(string parameter, float seconds, string method) { _events.Add(new[] { parameter, seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), method }); }
		public void SetBool(string name, bool value) { Set(name, value ? 1 : 0); }
		public bool GetBool(string name) { return GetInteger(name) != 0; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { return _values.TryGetValue(name, out int v) ? v : 0; }
		void Set(string name, int value)
		{
			_values[name] = value;
			if (value == 0) return;
			foreach (string[] e in _events)
				if (e[0] == name) EngineHost.After(float.Parse(e[1], System.Globalization.CultureInfo.InvariantCulture), () => { if (this) gameObject.SendMessage(e[2]); });
		}
		internal override Component CloneComponent() { return new Animator(); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		/// <summary>
		/// Play only prints a line and Stop does nothing, where Unity plays and stops the sound.
		/// </summary>
		public void Play()
		{
			Console.WriteLine("[Audio] " + name + " play " + (clip == null ? "(none)" : clip.name) + " volume " + volume + (loop ? " loop" : ""));
		}
		public void Stop() { }
	}

	public enum TextureFormat { RGB24, RGBA32, ARGB32 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public void Release() { }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		/// <summary>Reads width and height from a PNG or JPEG header; false for other data.</summary>
		public bool LoadImage(byte[] data)
		{
			// Unity decodes the pixels; here a PNG's size is read from the big-endian words at
			// bytes 16 and 20, and a JPEG is walked marker by marker to its first SOF0 to SOF3
			// segment.
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BE(data, 16, 4); height = BE(data, 20, 4);
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte m = data[i + 1];
					int len = BE(data, i + 2, 2);
					if (m >= 0xC0 && m <= 0xC3) { height = BE(data, i + 5, 2); width = BE(data, i + 7, 2); return true; }
					i += 2 + len;
				}
			}
			return false;
		}
		static int BE(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[at + i]; return v; }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// ReadPixels and Apply do nothing and EncodeToPNG gives an empty array, where Unity
		/// copies, uploads and encodes the pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	/// <summary>An asset bundle: here a folder whose files are the assets, named by file name with or without its extension.</summary>
	public class AssetBundle : Object
	{
		string _dir;
		public static AssetBundle LoadFromFile(string path)
		{
			return Directory.Exists(path) ? new AssetBundle { _dir = path, name = Path.GetFileName(path) } : null;
		}
		public Object LoadAsset(string name)
		{
			string file = Path.Combine(_dir, name);
			if (!File.Exists(file))
			{
				string[] found = Directory.GetFiles(_dir, name + ".*");
				if (found.Length == 0) return null;
				file = found[0];
			}
			string ext = Path.GetExtension(file).ToLowerInvariant();
			// Unity returns each asset as the type it was stored as; here sound files give an
			// empty AudioClip and any other file gives a TextAsset of its bytes.
			if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") return new AudioClip { name = name };
			return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
		}
		/// <summary>
		/// T is ignored here, while Unity loads only an asset of that type.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			AssetBundleRequest r = new AssetBundleRequest();
			EngineHost.Later(() => { r.asset = LoadAsset(name); r.done = true; });
			return r;
		}
	}
	public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }
	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	/// <summary>Saved values, kept in playerprefs.json under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		internal static void Reload()
		{
			_values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}
		public static void SetString(string key, string value) { _values[key] = value; }
		public static string GetString(string key, string def = "") { return _values.TryGetValue(key, out string v) ? v : def; }
		public static void SetInt(string key, int value) { _values[key] = value.ToString(); }
		public static int GetInt(string key, int def = 0) { return _values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : def; }
		public static void SetFloat(string key, float value) { _values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float def = 0f)
		{
			return _values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : def;
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
		}
	}

	/// <summary>HTTP GET with HttpClient (and file://). WWW_REDIRECT=from=to sends URLs starting with "from" to "to".</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<byte[]> _task;
		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = Redirect(url);
			Console.WriteLine("[WWW] GET " + this.url);
			_task = this.url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(this.url).LocalPath)) : Http.GetByteArrayAsync(this.url);
		}
		internal static string Redirect(string url)
		{
			string r = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			int eq = string.IsNullOrEmpty(r) ? -1 : r.IndexOf('=');
			if (eq > 0 && url.StartsWith(r.Substring(0, eq))) return r.Substring(eq + 1) + url.Substring(eq);
			return url;
		}
		public bool isDone { get { return _task.IsCompleted; } }
		/// <summary>Frames run faster than the network: a coroutine waiting here holds the frame until the answer (30 s at most).</summary>
		public override bool keepWaiting { get { try { _task.Wait(TimeSpan.FromSeconds(30)); } catch (Exception) { } return !isDone; } }
		public string error { get { return !isDone ? null : _task.IsFaulted ? _task.Exception.GetBaseException().Message : _task.IsCanceled ? "timeout" : null; } }
		public byte[] bytes { get { return isDone && error == null ? _task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Unity decodes the image; here only the size from LoadImage is kept (8 by 8 for other
		/// data), and the name is the URL's last path segment.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				t.name = Path.GetFileName(new Uri(url).AbsolutePath);
				return t;
			}
		}
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string _className;
		public AndroidJavaObject(string className) { _className = className; }
		protected void Print(string method, object[] args)
		{
			List<string> a = new List<string>();
			foreach (object o in args) a.Add(o is string s ? "\"" + s + "\"" : o is Array arr ? "[" + arr.Length + "]" : o == null ? "null" : o.ToString());
			Console.WriteLine("[Java] " + _className + "." + method + "(" + string.Join(", ", a) + ")");
		}
		public T Call<T>(string method, params object[] args) { Print(method, args); return default(T); }
		public void Dispose() { }
	}

	/// <summary>The Android side is a device: each call prints one line and returns the type's default.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public void CallStatic(string method, params object[] args) { Print(method, args); }
		public T CallStatic<T>(string method, params object[] args) { Print(method, args); return default(T); }
		public T GetStatic<T>(string field) { return default(T); }
	}
}
