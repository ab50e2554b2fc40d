using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// The two sound switches and the language (a UIPopupList carrying LanguageSelection); in battle
/// also leaving the battle, which ends it as a loss. The list's items are buttons (the opened list).
/// </summary>
public class SettingsPanel : UIPanel<SettingsPanel> {

	private UIButton m_ambient;
	private UIButton m_effects;
	private UIPopupList m_language;
	private GameObject m_leave;

	protected override void Build() {
		AddLabel("Title", Text("settings_title"));
		m_ambient = AddButton("AmbientButton", string.Empty, delegate {
			ManagerBase<Settings>.Instance().SetSndAmbient(!ManagerBase<Settings>.Instance().IsSndAmbientEnabled());
			refresh();
		});
		m_effects = AddButton("EffectsButton", string.Empty, delegate {
			ManagerBase<Settings>.Instance().SetSndEffects(!ManagerBase<Settings>.Instance().IsSndEffectsEnabled());
			refresh();
		});
		AddLabel("LanguageLabel", Text("settings_language"));
		GameObject l_list = AddRow("Language");
		m_language = l_list.AddComponent<UIPopupList>();
		l_list.AddComponent<LanguageSelection>();
		EventDelegate.Add(m_language.onChange, onLanguageChange);
		foreach (string l_lang in Localization.knownLanguages) {
			// Each button sets its own language through the list, which fires onLanguageChange.
			string l_choice = l_lang;
			AddButton("Language_" + l_lang, l_lang, delegate { m_language.value = l_choice; });
		}
		m_leave = AddButton("LeaveButton", Text("settings_leave_battle_btn"), leaveBattle).gameObject;
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show(bool i_inBattle) {
		string l_lang = language();
		// The stored setting wins over Localization's current language; setting the list below
		// fires onLanguageChange, which returns because the value matches.
		Localization.language = l_lang;
		m_language.value = l_lang;
		refresh();
		m_leave.SetActive(i_inBattle);
		Open();
	}

	private void refresh() {
		m_ambient.GetComponent<UILabel>().text = Text(ManagerBase<Settings>.Instance().IsSndAmbientEnabled() ? "settings_ambient_on" : "settings_ambient_off");
		m_effects.GetComponent<UILabel>().text = Text(ManagerBase<Settings>.Instance().IsSndEffectsEnabled() ? "settings_effects_on" : "settings_effects_off");
	}

	private void onLanguageChange() {
		string l_lang = UIPopupList.current.value;
		// Also ends the call coming from Show, which sets the list to the stored language.
		if (l_lang == language()) {
			return;
		}
		ManagerBase<Settings>.Instance().SetLanguage(l_lang);
		// Read before Rebuild so Show can restore the leave button's state.
		bool l_inBattle = m_leave.activeSelf;
		// Texts set once in Build need a rebuild to show the new language.
		Rebuild();
		Show(l_inBattle);
	}

	private static string language() {
		// With no stored language, Localization's current one is used.
		return ManagerBase<Settings>.Instance().GetLanguage() ?? Localization.language;
	}

	private void leaveBattle() {
		Hide();
		// Outside a battle only the panel closes; in battle the game ends as a loss.
		if (Battle.instance != null) {
			Battle.instance.onGameOver(false);
		}
	}
}
