// Stand-in for the Unity engine's player loop: scenes, frames, coroutines and input, driven by a small
// static API that only the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class SceneData
	{
		public string name;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public static class EngineHost
	{
		static readonly Dictionary<string, Action> _sceneTable = new Dictionary<string, Action>();
		internal static readonly List<SceneData> Scenes = new List<SceneData>();
		internal static SceneData DontDestroyScene, ActiveScene, BuildingScene;
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _routines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Action>> _timed = new List<KeyValuePair<float, Action>>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		public static bool HasQuit { get; private set; }
		public static int FrameCount { get; private set; }

		static EngineHost() { Reset(Application.persistentDataPath); }

		/// <summary>Registers the builder of a scene: it creates the scene's objects and components.</summary>
		public static void RegisterScene(string name, Action build) { _sceneTable[name] = build; }

		/// <summary>Drops every object and scene, and points the save folder at <paramref name="persistentDataPath"/>.</summary>
		public static void Reset(string persistentDataPath)
		{
			foreach (SceneData s in Scenes) foreach (GameObject g in s.roots.ToArray()) g.DestroyTree();
			Scenes.Clear(); Behaviours.Clear(); _routines.Clear(); _timed.Clear();
			DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
			ActiveScene = new SceneData { name = "" };
			Scenes.Add(DontDestroyScene);
			BuildingScene = null;
			Application.persistentDataPath = persistentDataPath;
			PlayerPrefs.Reload();
			Time.time = 0f; FrameCount = 0; HasQuit = false;
			Input._keys.Clear(); Input._mouseUp = false;
		}

		/// <summary>Loads the first scene, as the player does at launch.</summary>
		public static void Boot(string scene)
		{
			SceneData s = Build(scene);
			ActiveScene = s;
		}

		internal static SceneData Build(string name)
		{
			if (!_sceneTable.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not in the scene table");
			Console.WriteLine("[Scene] load " + name);
			SceneData s = new SceneData { name = name };
			Scenes.Add(s);
			BuildingScene = s;
			try { build(); } finally { BuildingScene = null; }
			foreach (GameObject g in s.roots.ToArray()) if (g.activeInHierarchy) AwakeTree(g);
			return s;
		}

		internal static void Unload(string name)
		{
			SceneData s = Scenes.Find(x => x.name == name);
			if (s == null) return;
			Console.WriteLine("[Scene] unload " + name);
			foreach (GameObject g in s.roots.ToArray()) g.DestroyTree();
			Scenes.Remove(s);
			if (ActiveScene == s) ActiveScene = DontDestroyScene;
		}

		internal static SceneData FindScene(string name) { return Scenes.Find(x => x.name == name); }

		/// <summary>Runs an action at the start of the next frame (the stand-in SDKs report through it).</summary>
		public static void Later(Action a) { After(0f, a); }
		public static void After(float seconds, Action a) { _timed.Add(new KeyValuePair<float, Action>(Time.time + seconds, a)); }

		internal static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g._components.ToArray()) if (c is MonoBehaviour mb) AwakeOne(mb);
			foreach (Transform t in g.transform._children.ToArray()) AwakeTree(t.gameObject);
		}
		/// <summary>
		/// Only Awake is sent here, with no OnEnable after it, and SetActive(false) or destruction
		/// sends no OnDisable or OnDestroy; Unity sends all three.
		/// </summary>
		internal static void AwakeOne(MonoBehaviour mb)
		{
			if (mb._awoken) return;
			mb._awoken = true;
			Invoke(mb, "Awake", null);
		}

		static bool Live(MonoBehaviour mb) { return !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame()
		{
			if (HasQuit) return;
			foreach (KeyValuePair<float, Action> t in _timed.ToArray())
			{
				if (Time.time + 1e-4f < t.Key) continue;
				_timed.Remove(t);
				Guard(t.Value);
			}
			Behaviours.RemoveAll(b => b._destroyed);
			MonoBehaviour[] all = Behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (!mb._started && mb._awoken && Live(mb)) { mb._started = true; Invoke(mb, "Start", null); }
			foreach (MonoBehaviour mb in all) if (mb._started && Live(mb)) Invoke(mb, "Update", null);
			RunRoutines(false);
			foreach (MonoBehaviour mb in all) if (mb._started && Live(mb)) Invoke(mb, "LateUpdate", null);
			// OnPostRender goes out whether or not the Camera component is enabled, while Unity
			// sends it only after an enabled camera renders.
			foreach (MonoBehaviour mb in all)
				if (mb._started && Live(mb) && mb.gameObject.GetComponent<Camera>() != null) Invoke(mb, "OnPostRender", null);
			RunRoutines(true);
			Input._keys.Clear(); Input._mouseUp = false;
			// Time always advances by the fixed deltaTime, so WaitForSeconds and After keep
			// counting at timeScale 0, where Unity's scaled time stops.
			Time.time += Time.deltaTime;
			FrameCount++;
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < n && !HasQuit; i++) Frame();
		}

		public static void Tap(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
			Input._mouseUp = true;
			Frame();
		}

		public static void Key(KeyCode k)
		{
			Input._keys.Add(k);
			Frame();
		}

		/// <summary>Presses the Button of the active object <paramref name="name"/>; false when there is none or it is not interactable.</summary>
		public static bool Click(string name)
		{
			GameObject g = GameObject.Find(name);
			UI.Button b = g == null ? null : g.GetComponent<UI.Button>();
			if (b == null || !b.interactable || !b.enabled) { Console.WriteLine("[Click] " + name + ": no active button"); return false; }
			Console.WriteLine("[Click] " + name);
			Guard(() => b.onClick.Invoke());
			return true;
		}

		/// <summary>Calls a public method of a loaded component of type <paramref name="type"/>, as a scene button wired to it.</summary>
		public static bool Call(string type, string method, string arg)
		{
			Behaviours.RemoveAll(b => b._destroyed);
			MonoBehaviour target = Behaviours.Find(b => b.GetType().Name == type && b.gameObject.activeInHierarchy)
				?? Behaviours.Find(b => b.GetType().Name == type);
			if (target == null) { Console.WriteLine("[Call] no loaded " + type); return false; }
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != method || m.GetParameters().Length != (arg == null ? 0 : 1)) continue;
				object[] args = arg == null ? null : new object[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
				Console.WriteLine("[Call] " + type + "." + method + (arg == null ? "" : " " + arg));
				Guard(() => m.Invoke(target, args));
				return true;
			}
			Console.WriteLine("[Call] " + type + " has no public " + method);
			return false;
		}

		public static void Pause(bool pause)
		{
			Console.WriteLine(pause ? "[Application] pause" : "[Application] resume");
			foreach (MonoBehaviour mb in Behaviours.ToArray()) if (!mb._destroyed) Invoke(mb, "OnApplicationPause", new object[] { pause });
		}

		public static void Quit()
		{
			// Unity quits at the end of the frame; here OnApplicationQuit and the PlayerPrefs save
			// happen at once, and every later Frame does nothing.
			if (HasQuit) return;
			Console.WriteLine("[Application] quit");
			foreach (MonoBehaviour mb in Behaviours.ToArray()) if (!mb._destroyed) Invoke(mb, "OnApplicationQuit", null);
			PlayerPrefs.Save();
			HasQuit = true;
		}

		/// <summary>The object <paramref name="name"/> and its children: active, text, sprite, animator "open".</summary>
		public static string Show(string name)
		{
			GameObject g = GameObject.Find(name);
			if (g == null) foreach (SceneData s in Scenes) foreach (GameObject r in s.roots) g = g ?? FindAny(r, name);
			if (g == null) return name + ": not found\n";
			StringBuilder sb = new StringBuilder();
			Describe(g, 0, sb);
			return sb.ToString();
		}
		static GameObject FindAny(GameObject g, string name)
		{
			if (g.name == name) return g;
			foreach (Transform t in g.transform._children) { GameObject f = FindAny(t.gameObject, name); if (f != null) return f; }
			return null;
		}
		static void Describe(GameObject g, int depth, StringBuilder sb)
		{
			sb.Append(new string(' ', depth * 2)).Append(g.name).Append(g.activeInHierarchy ? " [active]" : " [inactive]");
			UI.Text t = g.GetComponent<UI.Text>();
			if (t != null) sb.Append(" text=\"").Append(t.text.Replace("\n", "\\n")).Append('"');
			UI.Image i = g.GetComponent<UI.Image>();
			if (i != null) sb.Append(" sprite=").Append(i.sprite == null ? "none" : i.sprite.name).Append(i.enabled ? "" : " (disabled)");
			UI.RawImage ri = g.GetComponent<UI.RawImage>();
			if (ri != null && ri.texture != null) sb.Append(" texture=").Append(ri.texture.width).Append('x').Append(ri.texture.height);
			UI.Button b = g.GetComponent<UI.Button>();
			if (b != null && !b.interactable) sb.Append(" (not interactable)");
			Animator a = g.GetComponent<Animator>();
			if (a != null) sb.Append(" open=").Append(a.GetBool("open"));
			sb.Append('\n');
			foreach (Transform c in g.transform._children) Describe(c.gameObject, depth + 1, sb);
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { LogException(e); }
		}
		static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Console.WriteLine("[Exception] " + e);
		}

		internal static void Invoke(MonoBehaviour mb, string name, object[] args)
		{
			int n = args == null ? 0 : args.Length;
			string key = mb.GetType().FullName + "." + name + "/" + n;
			if (!_methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = mb.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == name && c.GetParameters().Length == n) { m = c; break; }
				_methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(mb, args); }
			catch (Exception e) { LogException(e); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			Step(co);
			if (!co.done) _routines.Add(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			try
			{
				while (co.stack.Count > 0)
				{
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext()) { co.stack.Pop(); continue; }
					object cur = top.Current;
					if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
					co.wait = cur;
					if (cur is WaitForSeconds w) co.until = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e) { LogException(e); }
			co.done = true;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Coroutine co in _routines.ToArray())
			{
				// Coroutines stop only when their owner is destroyed, while Unity also stops them
				// when the owner's object is deactivated.
				if (co.done || co.owner._destroyed) { co.done = true; _routines.Remove(co); continue; }
				object w = co.wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = co.until <= Time.time + 1e-4f;
				else if (w is AsyncOperation op) ready = op.isDone;
				else if (w is CustomYieldInstruction cy) ready = !cy.keepWaiting;
				else if (w is Coroutine other) ready = other.done;
				else ready = true;
				if (!ready) continue;
				Step(co);
				if (co.done) _routines.Remove(co);
			}
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal bool done;
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public virtual bool isDone { get { return done; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return name != null && EngineHost.FindScene(name) != null; } }
	}

	public static class SceneManager
	{
		/// <summary>
		/// This returns a Scene for any name, loaded or not, while Unity returns an invalid Scene
		/// for a name that isn't loaded; isLoaded is false either way.
		/// </summary>
		public static Scene GetSceneByName(string name) { return new Scene { name = name }; }
		public static bool SetActiveScene(Scene s)
		{
			SceneData d = EngineHost.FindScene(s.name);
			if (d == null) return false;
			EngineHost.ActiveScene = d;
			return true;
		}
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			// The mode is ignored, so Single unloads no other scene here, while in Unity it
			// unloads every other loaded scene; the scene is built at the start of the next frame.
			EngineHost.Later(() => { try { EngineHost.Build(name); } finally { op.done = true; } });
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.Later(() => { EngineHost.Unload(name); op.done = true; });
			return op;
		}
	}
}
