// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Only the members the game scripts and the example call; the engine's part is played by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		string _name = string.Empty;
		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a._destroyed, bn = b is null || b._destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Destruction happens at once here, where Unity defers Destroy to the end of the frame, so
		/// DestroyImmediate is the same call.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is null) return;
			if (o is GameObject g) g.DestroyTree();
			else if (o is Component c) c.gameObject.RemoveComponent(c);
			else o._destroyed = true;
		}
		public static void DestroyImmediate(Object o) { Destroy(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g == null) return;
			g.transform.root.gameObject.MoveToScene(EngineHost.DontDestroyScene);
		}
		public static T Instantiate<T>(T original) where T : Object
		{
			if (original is GameObject g) return g.Clone() as T;
			if (original is Component c) return c.gameObject.Clone().GetComponent(c.GetType()) as T;
			// Unity can also instantiate other objects such as ScriptableObjects; here anything
			// but a GameObject or a Component throws.
			throw new NotSupportedException("Instantiate " + original);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal SceneData _scene;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, where Unity gives a plain Transform
			// unless the object is made for UI.
			transform = new RectTransform();
			transform.gameObject = this;
			_components.Add(transform);
			_scene = EngineHost.BuildingScene ?? EngineHost.ActiveScene;
			_scene.roots.Add(this);
		}

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			_activeSelf = value;
			if (value && activeInHierarchy) EngineHost.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb)
			{
				EngineHost.Behaviours.Add(mb);
				if (EngineHost.BuildingScene == null && activeInHierarchy) EngineHost.AwakeOne(mb);
			}
			return c;
		}
		public T GetComponent<T>() { foreach (Component c in _components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type t) { foreach (Component c in _components) if (t.IsInstanceOfType(c)) return c; return null; }

		internal void RemoveComponent(Component c)
		{
			c._destroyed = true;
			_components.Remove(c);
		}

		public static GameObject Find(string name)
		{
			foreach (SceneData s in EngineHost.Scenes)
				foreach (GameObject r in s.roots.ToArray())
				{
					GameObject f = r.FindActive(name);
					if (f != null) return f;
				}
			return null;
		}
		GameObject FindActive(string n)
		{
			if (!_activeSelf || _destroyed) return null;
			if (name == n) return this;
			foreach (Transform c in transform._children)
			{
				GameObject f = c.gameObject.FindActive(n);
				if (f != null) return f;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		/// <summary>
		/// A method with no receiver is skipped silently, where Unity's default options log an
		/// error.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour mb) EngineHost.Invoke(mb, methodName, value == null ? null : new object[] { value });
		}

		internal void MoveToScene(SceneData s)
		{
			_scene.roots.Remove(this);
			s.roots.Add(this);
			SetSceneTree(s);
		}
		internal void SetSceneTree(SceneData s)
		{
			_scene = s;
			foreach (Transform c in transform._children) c.gameObject.SetSceneTree(s);
		}
		internal void DestroyTree()
		{
			if (_destroyed) return;
			foreach (Transform c in transform._children.ToArray()) c.gameObject.DestroyTree();
			if (transform.parent != null) transform.parent._children.Remove(transform);
			else _scene.roots.Remove(this);
			foreach (Component c in _components) c._destroyed = true;
			_destroyed = true;
		}

		internal GameObject Clone()
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(map, null);
			foreach (object o in new List<object>(map.Values))
				if (o is Component c && !(c is Transform)) Remap(c, map);
			return copy;
		}
		GameObject CloneTree(Dictionary<object, object> map, Transform parent)
		{
			GameObject g = new GameObject(name);
			g._activeSelf = _activeSelf;
			map[this] = g;
			map[transform] = g.transform;
			transform.CopyTo(g.transform);
			foreach (Component c in _components)
			{
				if (c is Transform) continue;
				Component n = c.CloneComponent();
				n.gameObject = g;
				g._components.Add(n);
				if (n is MonoBehaviour mb) { mb._awoken = false; mb._started = false; EngineHost.Behaviours.Add(mb); }
				map[c] = n;
			}
			if (parent != null) g.transform.SetParent(parent);
			foreach (Transform ch in transform._children) ch.gameObject.CloneTree(map, g.transform);
			return g;
		}
		static void Remap(Component c, Dictionary<object, object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v != null && map.TryGetValue(v, out object n)) f.SetValue(c, n);
					else if (v is Events.UnityEventBase e) f.SetValue(c, e.Copy());
				}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> _children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int i) { return _children[i]; }
		/// <summary>
		/// Only the parents' positions are added, while Unity also applies each parent's rotation
		/// and scale.
		/// </summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		/// <summary>
		/// worldPositionStays is ignored: localPosition is kept, so the world position moves with
		/// the new parent, where Unity with true adjusts localPosition to hold it.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (_parent != null) _parent._children.Remove(this);
			else gameObject._scene.roots.Remove(gameObject);
			_parent = p;
			if (p != null) { p._children.Add(this); gameObject.SetSceneTree(p.gameObject._scene); }
			else gameObject._scene.roots.Add(gameObject);
			if (gameObject.activeInHierarchy && EngineHost.BuildingScene == null) EngineHost.AwakeTree(gameObject);
		}
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string n in path.Split('/'))
			{
				t = t._children.Find(c => c.gameObject.name == n);
				if (t == null) return null;
			}
			return t;
		}
		/// <summary>
		/// This only adds the angles to the stored euler triple, where Unity composes the rotation
		/// in local space.
		/// </summary>
		public void Rotate(float x, float y, float z)
		{
			localRotation.eulerAngles = localRotation.eulerAngles + new Vector3(x, y, z);
		}
		internal virtual void CopyTo(Transform t)
		{
			t.localPosition = localPosition; t.localScale = localScale; t.localRotation = localRotation;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		internal override void CopyTo(Transform t)
		{
			base.CopyTo(t);
			((RectTransform)t).sizeDelta = sizeDelta;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { }
	}
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
}
