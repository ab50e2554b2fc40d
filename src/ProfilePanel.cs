using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;

/// <summary>
/// The player's name, level, xp, character, craft records and season rank.
/// </summary>
public class ProfilePanel : UIPanel<ProfilePanel> {

	private UILabel m_name;
	private UILabel m_level;
	private UILabel m_character;
	private UILabel m_records;
	private UILabel m_rank;

	protected override void Build() {
		AddLabel("Title", Text("profile_title"));
		m_name = AddLabel("Name", string.Empty);
		m_level = AddLabel("Level", string.Empty);
		m_character = AddLabel("Character", string.Empty);
		m_records = AddLabel("Records", string.Empty);
		m_rank = AddLabel("Rank", string.Empty);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	/// <summary>
	/// Profile and season are read on every open; a null profile or season throws here.
	/// </summary>
	public void Show() {
		UserManager l_users = ManagerBase<UserManager>.Instance();
		ProfileDO l_profile = l_users.GetProfile();
		m_name.text = Text("profile_name", l_profile.m_name);
		// {0} is the level from UserManager, {1} the raw xp from the profile.
		m_level.text = Text("profile_level", new List<string>() { l_users.GetUserLevel() + "", l_profile.m_xp + "" });
		// Any character other than KNIGHT shows as witch.
		m_character.text = Text(l_users.GetCharacter() == UserManager.KNIGHT ? "profile_knight" : "profile_witch");
		m_records.text = Text("profile_records", new List<string>() { l_profile.m_gameRecord.m_enchanted + "", l_profile.m_gameRecord.m_disenchanted + "" });
		SeasonDO l_season = ManagerBase<SeasonManager>.Instance().GetCurrentSeason();
		m_rank.text = Text("profile_rank", new List<string>() { l_season.m_rank + "", l_season.m_score + "" });
		Open();
	}
}
