using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;

/// <summary>
/// How ranks work: each rank with the stars it takes, the player's own marked, and the next reset.
/// </summary>
public class RankDescPanel : UIPanel<RankDescPanel> {

	public const int LOWEST_RANK = 25;

	private UILabel m_reset;

	protected override void Build() {
		AddLabel("Title", Text("rank_desc_title"));
		m_reset = AddLabel("Reset", string.Empty);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show() {
		SeasonDO l_season = ManagerBase<SeasonManager>.Instance().GetCurrentSeason();
		m_reset.text = Text("rank_desc_reset", ManagerBase<SeasonManager>.Instance().GetNextSeasonReset().ToString("yyyy-MM-dd HH:mm"));
		ClearRows();
		// Rows run from LOWEST_RANK down to 1; the number falls as the player climbs.
		for (int l_rank = LOWEST_RANK; l_rank >= 1; l_rank--) {
			string l_desc = Text("rank_desc_row", new List<string>() { l_rank + "", DataManager.GetMaxScoreForRank(l_rank) + "" });
			// A rank outside 1 to LOWEST_RANK marks no row.
			if (l_rank == l_season.m_rank) {
				l_desc += " " + Text("rank_desc_yours");
			}
			AddLabel(AddRow("Rank" + l_rank), "Description", l_desc);
		}
		Open();
	}
}
