// Stand-in for the Unity engine: PlayerPrefs, kept in a JSON file (env PLAYERPREFS, default playerprefs.json in cwd).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		internal static Dictionary<string, string> s_values;

		static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; } }

		static Dictionary<string, string> Values {
			get {
				if (s_values == null)
					s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return s_values;
			}
		}

		public static string GetString(string key, string defaultValue = "") {
			return Values.TryGetValue(key, out string l_v) ? l_v : defaultValue;
		}

		/// <summary>
		/// Writes the file on every set, unlike Unity, which defers writing.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}
}
