using System;
using System.Collections.Generic;
using JsonFx;
using UnityEngine;

namespace Telsalia.Gram.Tower.Framework {
	public class Context : ManagerBase<Context> {
		public static readonly string USERID = "userId";
		public static readonly string USERDATA = "userData";
		public static readonly string FRIENDS = "friends";
		public static readonly string SETTINGS = "settings";
		public static readonly string ARTDATA = "artData";
		public static readonly string CARDDATA = "cardData";
		public static readonly string SKILLDATA = "skillData";
		public static readonly string IAP = "iap";
		public static readonly string RANKDATA = "rankData";
		public static readonly string XPDATA = "xpData";

		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		/// <summary>
		/// Keys changed since the last save; only these are written to PlayerPrefs.
		/// </summary>
		private readonly HashSet<string> m_unsaved = new HashSet<string>();
		private readonly List<Action> m_resets = new List<Action>();

		private Context() {
		}

		public string Get(string i_key) {
			return (string)Get(i_key, typeof(string));
		}

		public T Get<T>(string i_key) {
			return (T)Get(i_key, typeof(T));
		}

		public object Get(string i_key, Type i_type) {
			lock (m_values) {
				object l_value = load(i_key);
				// Null or already the right type returns as is; otherwise converted once through
				// JSON and cached under the key.
				if (l_value == null || i_type.IsInstanceOfType(l_value)) {
					return l_value;
				}
				object l_typed = i_type == typeof(string) ? Convert.ToString(l_value) : new JsonReader(JsonWriter.Serialize(l_value)).Read(i_type, false);
				m_values[i_key] = l_typed;
				return l_typed;
			}
		}

		public T GetStaticData<T>(string i_key) {
			lock (m_values) {
				object l_value = load(i_key);
				if (l_value == null || l_value is T) {
					return (T)l_value;
				}
				string l_json = JsonWriter.Serialize(l_value);
				// A top-level array is wrapped as {"m_data": [...]}, so T must hold the list in an
				// m_data field.
				if (l_json.StartsWith("[")) {
					l_json = "{\"m_data\":" + l_json + "}";
				}
				T l_typed = JsonReader.Deserialize<T>(l_json);
				m_values[i_key] = l_typed;
				return l_typed;
			}
		}

		public void Set<T>(string i_key, T i_value, bool i_persist = false) {
			lock (m_values) {
				m_values[i_key] = i_value;
				m_unsaved.Add(i_key);
				// Without persist the value is written only at the next persisting Set or at quit;
				// a persisting Set saves every pending key.
				if (i_persist) {
					save();
				}
			}
		}

		public void Remove(string i_key) {
			lock (m_values) {
				m_values.Remove(i_key);
				m_unsaved.Remove(i_key);
				PlayerPrefs.DeleteKey(i_key);
				PlayerPrefs.Save();
			}
		}

		public void RegisterManagerReset(Action i_reset) {
			m_resets.Add(i_reset);
		}

		public void ForceManagersReload() {
			// Iterates a copy, so a reset may register further resets safely.
			foreach (Action l_reset in m_resets.ToArray()) {
				l_reset();
			}
		}

		private object load(string i_key) {
			object l_value;
			if (!m_values.TryGetValue(i_key, out l_value)) {
				// Missing keys are cached as null too, so PlayerPrefs is read once per key.
				l_value = PlayerPrefs.HasKey(i_key) ? new JsonReader(PlayerPrefs.GetString(i_key)).Read(typeof(object), false) : null;
				m_values[i_key] = l_value;
			}
			return l_value;
		}

		private void save() {
			foreach (string l_key in m_unsaved) {
				PlayerPrefs.SetString(l_key, JsonWriter.Serialize(m_values[l_key]));
			}
			m_unsaved.Clear();
			PlayerPrefs.Save();
		}

		void OnApplicationQuit() {
			lock (m_values) {
				save();
			}
		}
	}
}
