using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;

/// <summary>
/// A floor's craft choices: one row per level up to the unlocked one, with its cost and craft time,
/// plus the next, still locked level. CraftManager decides whether a craft may start.
/// </summary>
public class CraftPanel : UIPanel<CraftPanel> {

	private const int MAX_LEVEL = 9;

	private UILabel m_title;
	private string m_type;

	protected override void Build() {
		m_title = AddLabel("Title", string.Empty);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show(string i_type) {
		m_type = i_type;
		m_title.text = Text("craft_title", Text("card_type_" + i_type.ToLower()));
		ClearRows();
		CraftingFloorDO l_floor = ManagerBase<CraftManager>.Instance().getCraftingFloorStatus(i_type);
		// No floor status counts as nothing unlocked, so only the level 1 row shows, and it is
		// locked.
		int l_unlocked = l_floor == null ? 0 : l_floor.m_levelUnlocked;
		// Rows run to one past the unlocked level, capped at MAX_LEVEL: unlocked 3 gives rows 1 to
		// 4, unlocked 9 gives rows 1 to 9 with none locked.
		for (int l_level = 1; l_level <= Mathf.Min(l_unlocked + 1, MAX_LEVEL); l_level++) {
			addLevelRow(l_level, l_level > l_unlocked);
		}
		Open();
	}

	private void addLevelRow(int i_level, bool i_locked) {
		CardData l_data = DataManager.GetCardDataByLevel(i_level);
		GameObject l_row = AddRow("Level" + i_level);
		string l_desc = Text("craft_level_desc", new List<string>() { i_level + "", l_data.costSalt + "", l_data.costUQ + "", Text("card_type_" + m_type.ToLower()), CraftTime(l_data.craftTime) });
		AddLabel(l_row, "Description", i_locked ? l_desc + " " + Text("craft_locked") : l_desc);
		// Locked rows still get a button; whether the craft starts is up to CraftManager.
		AddButton(l_row, "CraftButton", Text("craft_btn", i_level + ""), delegate {
			Hide();
			ManagerBase<CraftManager>.Instance().StartCraftCard(m_type, i_level);
		});
	}

	/// <summary>
	/// Whole units, rounded down: 5400 seconds shows as 1 hour, 90 seconds as 1 minute.
	/// </summary>
	private static string CraftTime(long i_seconds) {
		if (i_seconds >= 3600) {
			return Text("time_hours", (i_seconds / 3600) + "");
		}
		if (i_seconds >= 60) {
			return Text("time_minutes", (i_seconds / 60) + "");
		}
		return Text("time_seconds", i_seconds + "");
	}
}
