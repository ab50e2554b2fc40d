// Stand-in for the Unity engine: perspective Camera, box colliders, Physics.Raycast, mouse and trigger events, Input.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		public static Camera main {
			get {
				Camera l_first = null;
				foreach (GameObject l_go in Engine.s_objects) {
					Camera l_c = l_go.GetComponent<Camera>();
					// Falls back to the first live camera of any tag, while Unity gives null when
					// no enabled camera is tagged MainCamera.
					if (l_c == null || !Engine.Live(l_c)) continue;
					if (l_go.tag == "MainCamera") return l_c;
					l_first = l_first ?? l_c;
				}
				return l_first;
			}
		}

		Vector3 Local(float vx, float vy, float depth) {
			float l_tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2), l_aspect = (float)Screen.width / Screen.height;
			return new Vector3((2 * vx - 1) * l_tan * l_aspect * depth, (2 * vy - 1) * l_tan * depth, depth);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			return transform.position + transform.rotation * Local(position.x, position.y, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray(transform.position, transform.rotation * Local(position.x / Screen.width, position.y / Screen.height, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 l_p = Quaternion.Inverse(transform.rotation) * (position - transform.position), l_unit = Local(1, 1, 1);
			float l_z = Math.Abs(l_p.z) < 1e-6f ? 1e-6f : l_p.z;
			return new Vector3((l_p.x / (l_z * l_unit.x) + 1) / 2 * Screen.width, (l_p.y / (l_z * l_unit.y) + 1) / 2 * Screen.height, l_p.z);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal virtual bool Bounds(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Rays and triggers test the world axis-aligned box around the rotated box, unlike Unity's
		/// exact oriented box.
		/// </summary>
		internal override bool Bounds(out Vector3 min, out Vector3 max) {
			Vector3 l_c = transform.TransformPoint(center), l_e = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			Quaternion l_r = transform.rotation;
			Vector3 l_x = l_r * Vector3.right, l_y = l_r * Vector3.up, l_z = l_r * Vector3.forward;
			Vector3 l_ext = new Vector3(Ext(l_x.x, l_y.x, l_z.x, l_e), Ext(l_x.y, l_y.y, l_z.y, l_e), Ext(l_x.z, l_y.z, l_z.z, l_e));
			min = l_c - l_ext;
			max = l_c + l_ext;
			return true;
		}

		static float Ext(float a, float b, float c, Vector3 e) { return Math.Abs(a * e.x) + Math.Abs(b * e.y) + Math.Abs(c * e.z); }
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics {
		static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
		static GameObject s_hover, s_pressed;

		internal static void Reset() { s_touching.Clear(); s_hover = s_pressed = null; }

		static List<Collider> Colliders() {
			List<Collider> l_all = new List<Collider>();
			foreach (GameObject l_go in Engine.s_objects)
				if (l_go.activeInHierarchy)
					foreach (Component l_c in l_go.m_components) if (l_c is Collider l_col && l_col.enabled) l_all.Add(l_col);
			return l_all;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, ~4); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit { distance = distance };
			bool l_found = false;
			foreach (Collider l_c in Colliders()) {
				if ((layerMask & (1 << l_c.gameObject.layer)) == 0 || !l_c.Bounds(out Vector3 l_min, out Vector3 l_max)) continue;
				float l_near = 0f, l_far = float.PositiveInfinity;
				if (!Slab(ray.origin.x, ray.direction.x, l_min.x, l_max.x, ref l_near, ref l_far)
					|| !Slab(ray.origin.y, ray.direction.y, l_min.y, l_max.y, ref l_near, ref l_far)
					|| !Slab(ray.origin.z, ray.direction.z, l_min.z, l_max.z, ref l_near, ref l_far)
					|| l_near > hitInfo.distance) continue;
				hitInfo = new RaycastHit { collider = l_c, distance = l_near, point = ray.GetPoint(l_near) };
				l_found = true;
			}
			return l_found;
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far) {
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float l_a = (min - o) / d, l_b = (max - o) / d;
			near = Math.Max(near, Math.Min(l_a, l_b));
			far = Math.Min(far, Math.Max(l_a, l_b));
			return near <= far;
		}

		static void Send(GameObject go, string message, object value = null) {
			if (!go) return;
			foreach (Component l_c in go.m_components.ToArray())
				if (l_c is MonoBehaviour && Engine.Live(l_c)) Engine.Call(l_c, message, value);
		}

		/// <summary>
		/// Only exit, down and up are sent. Unity also sends OnMouseEnter, OnMouseOver and
		/// OnMouseDrag.
		/// </summary>
		internal static void MouseEvents() {
			Camera l_cam = Camera.main;
			GameObject l_hit = null;
			if (l_cam != null && Raycast(l_cam.ScreenPointToRay(Input.mousePosition), out RaycastHit l_info)) l_hit = l_info.collider.gameObject;
			if (s_hover && s_hover != l_hit) Send(s_hover, "OnMouseExit");
			s_hover = l_hit;
			if (Input.GetMouseButtonDown(0)) {
				s_pressed = l_hit;
				Send(l_hit, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0)) {
				Send(s_pressed, "OnMouseUp");
				s_pressed = null;
			}
		}

		/// <summary>
		/// Sends only OnTriggerEnter, with no Stay or Exit as in Unity.
		/// </summary>
		internal static void TriggerEvents() {
			List<Collider> l_all = Colliders();
			HashSet<(Collider, Collider)> l_now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < l_all.Count; i++) {
				Collider l_a = l_all[i];
				if (!l_a.Bounds(out Vector3 l_amin, out Vector3 l_amax)) continue;
				for (int j = i + 1; j < l_all.Count; j++) {
					Collider l_b = l_all[j];
					if ((!l_a.isTrigger && !l_b.isTrigger) || l_a.gameObject == l_b.gameObject || !l_b.Bounds(out Vector3 l_bmin, out Vector3 l_bmax)) continue;
					if (l_amin.x > l_bmax.x || l_bmin.x > l_amax.x || l_amin.y > l_bmax.y || l_bmin.y > l_amax.y
						|| l_amin.z > l_bmax.z || l_bmin.z > l_amax.z) continue;
					l_now.Add((l_a, l_b));
					if (s_touching.Contains((l_a, l_b)) || s_touching.Contains((l_b, l_a))) continue;
					Send(l_a.gameObject, "OnTriggerEnter", l_b);
					Send(l_b.gameObject, "OnTriggerEnter", l_a);
				}
			}
			s_touching.Clear();
			s_touching.UnionWith(l_now);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		static Vector3 s_mouse;
		static bool s_held, s_pressDue, s_releaseDue, s_down, s_up;

		public static Touch[] touches { get { return new Touch[0]; } }
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

		public static void SetMouse(Vector3 screenPosition, bool held) {
			s_mouse = screenPosition;
			if (held && !s_held) s_pressDue = true;
			if (!held && s_held) s_releaseDue = true;
			s_held = held;
		}

		internal static void BeginFrame() {
			s_down = s_pressDue;
			s_up = s_releaseDue;
			s_pressDue = s_releaseDue = false;
		}

		internal static void Reset() { s_mouse = Vector3.zero; s_held = s_pressDue = s_releaseDue = s_down = s_up = false; }
	}
}
