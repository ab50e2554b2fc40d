// Stand-in for the Unity engine: the frame loop the host drives (scenes, prefabs, messages, coroutines, destroys), Time,
// Application, AsyncOperation, Resources, Debug, Screen, SystemInfo and GUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
		static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroys = new List<Object>();
		static readonly List<(int, AsyncOperation)> s_loads = new List<(int, AsyncOperation)>();
		static int s_frame;

		public static int SceneIndex { get; private set; } = -1;
		public static event Action<float> Tick;
		public static List<GameObject> Objects { get { return s_objects; } }
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static List<string> GuiButtons { get; } = new List<string>();
		public static string GuiClick { get; set; }

		public static void RegisterScene(int buildIndex, Action build) { s_scenes[buildIndex] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_prefabs[path] = build; s_templates.Remove(path); }

		internal static GameObject Template(string path) {
			if (!s_templates.TryGetValue(path, out GameObject l_t) && s_prefabs.TryGetValue(path, out Func<GameObject> l_build)) {
				l_t = new GameObject(Path.GetFileName(path), false) { m_prefab = l_build };
				s_templates[path] = l_t;
			}
			return l_t;
		}

		public static void LoadScene(int buildIndex) {
			if (!s_scenes.TryGetValue(buildIndex, out Action l_build)) throw new ArgumentException("scene not registered: " + buildIndex);
			foreach (GameObject l_go in s_objects.ToArray())
				if (!Kept(l_go)) s_destroys.Add(l_go);
			FlushDestroys();
			SceneIndex = buildIndex;
			l_build();
		}

		static bool Kept(GameObject go) {
			for (Transform l_t = go.transform; l_t != null; l_t = l_t.parent) if (l_t.gameObject.m_keep) return true;
			return false;
		}

		public static void Frame(float deltaTime) {
			s_frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame();
			foreach (MonoBehaviour l_b in Behaviours())
				if (!l_b.m_started && Live(l_b)) {
					l_b.m_started = true;
					if (Call(l_b, "Start", null) is IEnumerator l_routine) StartCoroutine(l_b, l_routine);
				}
			foreach (MonoBehaviour l_b in Behaviours()) if (l_b.m_started && Live(l_b)) Call(l_b, "Update", null);
			foreach (Coroutine l_c in s_coroutines.ToArray()) {
				if (l_c.m_done || l_c.m_frame == s_frame || !l_c.m_owner || !l_c.m_owner.gameObject.activeInHierarchy) continue;
				if (l_c.m_wait is AsyncOperation l_op && !l_op.isDone) continue;
				if (l_c.m_wait is Coroutine l_inner && !l_inner.m_done) continue;
				Step(l_c);
			}
			s_coroutines.RemoveAll(c => c.m_done || !c.m_owner);
			foreach (GameObject l_go in s_objects.ToArray()) {
				if (!l_go.activeInHierarchy) continue;
				foreach (Component l_c in l_go.m_components.ToArray()) {
					if (l_c is ParticleSystem l_ps) l_ps.Advance(deltaTime);
					else if (l_c is Animation l_a && l_a.enabled) l_a.Advance(deltaTime);
				}
			}
			Tick?.Invoke(deltaTime);
			Physics.MouseEvents();
			GuiButtons.Clear();
			foreach (MonoBehaviour l_b in Behaviours()) if (Live(l_b)) Call(l_b, "OnGUI", null);
			Physics.TriggerEvents();
			FlushDestroys();
			foreach ((int l_index, AsyncOperation l_op) in s_loads.ToArray()) {
				s_loads.RemoveAt(0);
				LoadScene(l_index);
				l_op.isDone = true;
				l_op.progress = 1f;
			}
		}

		public static void Broadcast(string methodName, object value = null) {
			foreach (MonoBehaviour l_b in Behaviours()) if (Live(l_b)) Call(l_b, methodName, value);
		}

		public static void Reset() {
			foreach (GameObject l_go in s_objects.ToArray()) s_destroys.Add(l_go);
			FlushDestroys();
			s_scenes.Clear();
			s_prefabs.Clear();
			s_templates.Clear();
			s_coroutines.Clear();
			s_loads.Clear();
			Tick = null;
			SceneIndex = -1;
			GuiButtons.Clear();
			GuiClick = null;
			Time.time = 0;
			Time.deltaTime = 0;
			Input.Reset();
			Physics.Reset();
			PlayerPrefs.s_values = null;
			AudioSource.Played.Clear();
		}

		internal static bool Live(Component c) {
			return c && c.gameObject.activeInHierarchy && (!(c is Behaviour l_b) || l_b.enabled);
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> l_all = new List<MonoBehaviour>();
			foreach (GameObject l_go in s_objects.ToArray())
				foreach (Component l_c in l_go.m_components) if (l_c is MonoBehaviour l_b) l_all.Add(l_b);
			return l_all;
		}

		internal static void AwakeOnce(Component c) {
			if (c.m_awoken || !(c is MonoBehaviour)) return;
			c.m_awoken = true;
			Call(c, "Awake", null);
		}

		static MethodInfo Find(Type type, string name) {
			if (s_methods.TryGetValue((type, name), out MethodInfo l_m)) return l_m;
			for (Type l_t = type; l_t != null && l_m == null; l_t = l_t.BaseType)
				foreach (MethodInfo l_c in l_t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (l_c.Name == name && l_c.GetParameters().Length <= 1 && !l_c.ContainsGenericParameters) { l_m = l_c; break; }
			return s_methods[(type, name)] = l_m;
		}

		internal static object Call(Component target, string name, object value) {
			MethodInfo l_m = Find(target.GetType(), name);
			if (l_m == null) return null;
			try {
				return l_m.Invoke(target, l_m.GetParameters().Length == 0 ? null : new object[] { value });
			} catch (Exception l_e) {
				Debug.LogError(name + " of " + target + ": " + (l_e is TargetInvocationException ? l_e.InnerException : l_e));
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine l_c = new Coroutine { m_owner = owner, m_frame = s_frame };
			l_c.m_stack.Push(routine);
			s_coroutines.Add(l_c);
			Step(l_c);
			return l_c;
		}

		static void Step(Coroutine c) {
			c.m_wait = null;
			while (c.m_stack.Count > 0) {
				IEnumerator l_top = c.m_stack.Peek();
				bool l_more;
				try {
					l_more = l_top.MoveNext();
				} catch (Exception l_e) {
					Debug.LogError("coroutine of " + c.m_owner + ": " + l_e);
					c.m_done = true;
					return;
				}
				if (!l_more) { c.m_stack.Pop(); continue; }
				if (l_top.Current is IEnumerator l_nested) { c.m_stack.Push(l_nested); continue; }
				c.m_wait = l_top.Current;
				return;
			}
			c.m_done = true;
		}

		internal static void LoadAsync(int index, AsyncOperation op) { s_loads.Add((index, op)); }

		internal static void Destroy(Object obj) {
			if (obj && !s_destroys.Contains(obj)) s_destroys.Add(obj);
		}

		static void FlushDestroys() {
			while (s_destroys.Count > 0) {
				Object l_o = s_destroys[0];
				s_destroys.RemoveAt(0);
				if (l_o is GameObject l_go) DestroyTree(l_go);
				else if (l_o is Component l_c) { if (!(l_c is Transform) && l_c) DestroyComponent(l_c); }
				else l_o.m_destroyed = true;
			}
		}

		static void DestroyTree(GameObject go) {
			if (go.m_destroyed) return;
			foreach (Transform l_child in go.transform.m_children.ToArray()) DestroyTree(l_child.gameObject);
			foreach (Component l_c in go.m_components.ToArray()) if (!(l_c is Transform)) DestroyComponent(l_c);
			Transform l_parent = go.transform.parent;
			if (l_parent != null) l_parent.m_children.Remove(go.transform);
			s_objects.Remove(go);
			go.transform.m_destroyed = true;
			go.m_destroyed = true;
		}

		static void DestroyComponent(Component c) {
			if (c.m_awoken) Call(c, "OnDestroy", null);
			c.m_gameObject.m_components.Remove(c);
			c.m_destroyed = true;
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application {
		/// <summary>
		/// Always Android here, whatever the host runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// The load runs all at once at the end of the current Engine.Frame, so progress jumps from
		/// 0 to 1; Unity's rises while loading.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) {
			AsyncOperation l_op = new AsyncOperation();
			Engine.LoadAsync(index, l_op);
			return l_op;
		}
		/// <summary>
		/// Only logs the address here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[url] " + url); }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public static class Resources {
		public static Object Load(string path) {
			GameObject l_t = Engine.Template(path);
			if (l_t != null) return l_t;
			foreach (string l_ext in new[] { ".json", ".txt", ".bytes", "" }) {
				string l_file = Path.Combine(Engine.ResourcesPath, path + l_ext);
				if (File.Exists(l_file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(l_file) };
			}
			return null;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed size here; Unity reports the current screen or window size.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo {
		public static string graphicsDeviceName { get { return "Stand-in"; } }
	}

	public static class GUI {
		/// <summary>
		/// Nothing is drawn. This returns true only when GuiClick names this text, then clears
		/// GuiClick, so one click answers one button.
		/// </summary>
		public static bool Button(Rect position, string text) {
			Engine.GuiButtons.Add(text);
			if (Engine.GuiClick != text) return false;
			Engine.GuiClick = null;
			return true;
		}
	}
}
