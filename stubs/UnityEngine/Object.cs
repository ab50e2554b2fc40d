// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		private string m_name;
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : (o == null && !Alive(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) {
			GameObject l_template = original as GameObject;
			// Only a GameObject with a registered prefab factory can be copied here. Unity clones
			// any live object or component.
			if (!Alive(original) || l_template == null || l_template.m_prefab == null)
				throw new ArgumentException("Instantiate: not a registered prefab: " + original);
			GameObject l_copy = l_template.m_prefab();
			l_copy.name = l_template.name + "(Clone)";
			return l_copy;
		}

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject l_go = target as GameObject ?? (target as Component)?.gameObject;
			if (l_go != null) l_go.m_keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> m_components = new List<Component>();
		internal Func<GameObject> m_prefab;
		internal bool m_keep;
		private bool m_active = true;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register) {
			this.name = name;
			m_components.Add(new Transform { m_gameObject = this });
			if (register) Engine.s_objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy {
			get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SetActive(bool value) {
			m_active = value;
			if (activeInHierarchy) AwakeTree();
		}

		void AwakeTree() {
			foreach (Component l_c in m_components.ToArray()) Engine.AwakeOnce(l_c);
			foreach (Transform l_child in transform.m_children.ToArray())
				if (l_child.gameObject.m_active) l_child.gameObject.AwakeTree();
		}

		public T GetComponent<T>() {
			foreach (Component l_c in m_components) if (l_c is T l_t) return l_t;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component l_c in m_components) if (type.IsInstanceOfType(l_c)) return l_c;
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component l_c in m_components) if (l_c.GetType().Name == type) return l_c;
			return null;
		}

		public T GetComponentInChildren<T>() {
			if (!activeInHierarchy) return default(T);
			T l_found = GetComponent<T>();
			if (l_found != null) return l_found;
			foreach (Transform l_child in transform.m_children) {
				l_found = l_child.gameObject.GetComponentInChildren<T>();
				if (l_found != null) return l_found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) {
			Component l_c = (Component)Activator.CreateInstance(componentType, true);
			l_c.m_gameObject = this;
			m_components.Add(l_c);
			if (activeInHierarchy) Engine.AwakeOnce(l_c);
			return l_c;
		}

		public void SendMessage(string methodName, object value = null) {
			if (!activeInHierarchy) return;
			foreach (Component l_c in m_components.ToArray())
				if (l_c is MonoBehaviour) Engine.Call(l_c, methodName, value);
		}

		public static GameObject Find(string name) {
			foreach (GameObject l_go in Engine.s_objects) if (l_go.name == name && l_go.activeInHierarchy) return l_go;
			return null;
		}
	}

	public class Component : Object {
		internal GameObject m_gameObject;
		internal bool m_awoken, m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
	}

	public class Coroutine {
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal object m_wait;
		internal bool m_done;
		internal int m_frame;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable {
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return m_parent; }
			set {
				Vector3 l_pos = position, l_scale = lossyScale;
				Quaternion l_rot = rotation;
				if (m_parent != null) m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null) value.m_children.Add(this);
				position = l_pos;
				rotation = l_rot;
				Vector3 l_ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(l_scale.x, l_ps.x), Div(l_scale.y, l_ps.y), Div(l_scale.z, l_ps.z));
				if (gameObject.activeInHierarchy) gameObject.SetActive(true);
			}
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 lossyScale {
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 l_local = Quaternion.Inverse(rotation) * (p - position), l_s = lossyScale;
			return new Vector3(Div(l_local.x, l_s.x), Div(l_local.y, l_s.y), Div(l_local.z, l_s.z));
		}

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored, so AddComponent adds no dependency here, unlike Unity, which adds
		/// the required component too.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}
}
