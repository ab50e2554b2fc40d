using System.Collections.Generic;
using System.IO;
using JsonFx;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

public class LocalizationMan : ManagerBase<LocalizationMan> {
	private const string DEFAULT_LANG = "en";

	private Dictionary<string, string> m_strings = new Dictionary<string, string>();

	void Awake() {
		string l_lang = Settings.Instance().GetLanguage();
		SetLang(string.IsNullOrEmpty(l_lang) ? DEFAULT_LANG : l_lang);
	}

	public void SetLang(string i_lang) {
		string l_path = Path.Combine(Engine.ResourcesPath, "Localization", i_lang + ".json");
		// A missing file keeps the previous strings and leaves Localization.language unchanged.
		if (!File.Exists(l_path)) {
			Debug.LogError("No language file " + l_path);
			return;
		}
		m_strings = JsonReader.Deserialize<Dictionary<string, string>>(File.ReadAllText(l_path));
		Localization.language = i_lang;
	}

	public string GetValue(string i_key) {
		string l_value;
		// An unknown key comes back as is, so a missing text shows its key.
		return m_strings.TryGetValue(i_key, out l_value) ? l_value : i_key;
	}

	public string GetValue(string i_key, string i_arg) {
		return GetValue(i_key, new List<string>() { i_arg });
	}

	public string GetValue(string i_key, List<string> i_args) {
		string l_value = GetValue(i_key);
		for (int i = 0; i < i_args.Count; i++) {
			// Placeholders are {0}, {1} and so on; any without a matching argument stay in the
			// text.
			l_value = l_value.Replace("{" + i + "}", i_args[i]);
		}
		return l_value;
	}
}
