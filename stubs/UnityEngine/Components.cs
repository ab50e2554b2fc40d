// Stand-in for the Unity engine: assets and built-in components (renderers, materials, lights, audio, animation,
// particle systems); nothing is drawn or heard, the state is kept for the game and the host to read.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		/// <summary>
		/// Any name gives a new Shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }
	public class Sprite : Object { }

	public class Material : Object {
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		public Shader shader;
		public Color color = Color.white;
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) { return m_floats.TryGetValue(propertyName, out float l_v) ? l_v : 0f; }
	}

	public class Renderer : Component {
		Material[] m_materials = new Material[0];
		public bool enabled = true;
		public Material material {
			get { if (m_materials.Length == 0) m_materials = new[] { new Material() }; return m_materials[0]; }
			set { if (m_materials.Length == 0) m_materials = new[] { value }; else m_materials[0] = value; }
		}
		/// <summary>
		/// This stub returns the same object for sharedMaterial and material; Unity's material
		/// getter gives the renderer its own copy of the shared one.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); } }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class Light : Behaviour {
		public float intensity = 1f;
		public float range = 10f;
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public static readonly List<string> Played = new List<string>();
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute;
		public bool isPlaying { get; private set; }
		public void Play() { if (clip != null) { isPlaying = true; Record(clip); } }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Record(clip); }
		public void Stop() { isPlaying = false; }
		void Record(AudioClip clip) { if (!mute && volume > 0f) Played.Add(clip.name); }
	}

	public class AnimationEvent {
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object {
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		public float length;
		public void AddEvent(AnimationEvent e) { m_events.Add(e); m_events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	public class AnimationState {
		internal int m_fired;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public bool enabled { get; set; }
		internal float time;
	}

	public class Animation : Behaviour, IEnumerable {
		readonly List<AnimationState> m_states = new List<AnimationState>();
		readonly List<string> m_queue = new List<string>();
		AnimationClip m_clip;

		public AnimationClip clip {
			get { return m_clip; }
			set { m_clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }
		public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }

		public void AddClip(AnimationClip clip, string name) {
			m_states.RemoveAll(s => s.name == name);
			m_states.Add(new AnimationState { clip = clip, name = name });
		}

		public bool Play(string animation) {
			AnimationState l_s = this[animation];
			if (l_s == null) { Debug.LogError("animation not found: " + animation); return false; }
			Stop();
			l_s.enabled = true;
			return true;
		}

		public AnimationState PlayQueued(string animation) {
			if (isPlaying) m_queue.Add(animation); else Play(animation);
			return this[animation];
		}

		public void Stop() {
			m_queue.Clear();
			foreach (AnimationState l_s in m_states) { l_s.enabled = false; l_s.time = 0f; l_s.m_fired = 0; }
		}

		internal void Advance(float deltaTime) {
			foreach (AnimationState l_s in m_states.ToArray()) {
				if (!l_s.enabled) continue;
				l_s.time += deltaTime;
				List<AnimationEvent> l_events = l_s.clip.m_events;
				while (l_s.enabled && l_s.m_fired < l_events.Count && l_events[l_s.m_fired].time <= l_s.time)
					gameObject.SendMessage(l_events[l_s.m_fired++].functionName);
				if (l_s.enabled && l_s.time >= l_s.clip.length) {
					l_s.enabled = false;
					l_s.time = 0f;
					l_s.m_fired = 0;
					if (m_queue.Count > 0) {
						string l_next = m_queue[0];
						m_queue.RemoveAt(0);
						List<string> l_rest = new List<string>(m_queue);
						Play(l_next);
						m_queue.AddRange(l_rest);
					}
				}
			}
		}

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public class ParticleSystem : Component {
		public struct Particle {
			public Vector3 position;
			public float lifetime;
			public float startLifetime;
			public Color color;
		}

		readonly List<Particle> m_particles = new List<Particle>();
		float m_due;
		public Color startColor = Color.white;
		public float startLifetime = 1f;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		bool m_playing = true;

		public void Play() { m_playing = true; }
		public void Clear() { m_particles.Clear(); }

		public void Emit(int count) {
			for (int i = 0; i < count && m_particles.Count < 1000; i++)
				m_particles.Add(new Particle { lifetime = startLifetime, startLifetime = startLifetime, color = startColor });
		}

		public int GetParticles(Particle[] particles) {
			int l_n = Math.Min(particles.Length, m_particles.Count);
			m_particles.CopyTo(0, particles, 0, l_n);
			return l_n;
		}

		public void SetParticles(Particle[] particles, int size) {
			m_particles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++) m_particles.Add(particles[i]);
		}

		/// <summary>
		/// Particles here never move and nothing draws them; only their lifetime counts down.
		/// </summary>
		internal void Advance(float deltaTime) {
			m_particles.RemoveAll(p => p.lifetime <= 0f);
			for (int i = 0; i < m_particles.Count; i++) {
				Particle l_p = m_particles[i];
				l_p.lifetime = Math.Max(0f, l_p.lifetime - deltaTime);
				m_particles[i] = l_p;
			}
			if (!m_playing || !enableEmission) return;
			m_due += emissionRate * deltaTime;
			int l_count = (int)m_due;
			m_due -= l_count;
			Emit(l_count);
		}
	}
}
