using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// After a ranked battle: the rank reached (stepping across ranks as SeasonManager does) and its
/// stars (RankingStar), lit or put out one by one by the score change.
/// </summary>
public class RankRewardPanel : UIPanel<RankRewardPanel> {

	private UILabel m_rank;
	private UILabel m_stars;
	private List<RankingStar> m_starRow = new List<RankingStar>();

	protected override void Build() {
		AddLabel("Title", Text("rank_reward_title"));
		m_rank = AddLabel("Rank", string.Empty);
		m_stars = AddLabel("Stars", string.Empty);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show(int i_oldRank, int i_oldScore, int i_diff) {
		int l_rank = i_oldRank;
		int l_score = i_oldScore;
		// A diff of 0 gives -1 here, but the loop stops at once because step already equals diff.
		int l_offset = i_diff > 0 ? 1 : -1;
		for (int l_step = 0; l_step != i_diff; l_step += l_offset) {
			l_score += l_offset;
			// Passing the rank's max moves one rank up with score 0; going below 0 drops a rank
			// with a full score. Max 3, score 3, diff +2 gives the next rank, score 1.
			if (l_score > DataManager.GetMaxScoreForRank(l_rank)) {
				l_rank--;
				l_score = 0;
			} else if (l_score < 0) {
				l_rank++;
				l_score = DataManager.GetMaxScoreForRank(l_rank);
			}
		}
		int l_maxScore = DataManager.GetMaxScoreForRank(l_rank);
		// After a rank change only the final rank's stars show, animated from empty going up or
		// from full going down.
		int l_from = l_rank == i_oldRank ? i_oldScore : (l_offset > 0 ? 0 : l_maxScore);
		showStars(l_maxScore, l_from);
		for (int l_i = l_from; l_i < l_score; l_i++) {
			m_starRow[l_i].showYellowStarAnimated();
		}
		// Counting down, star l_i - 1 is the one lit for score l_i.
		for (int l_i = l_from; l_i > l_score; l_i--) {
			m_starRow[l_i - 1].removeYellowStarAnimated();
		}
		m_rank.text = Text(l_rank < i_oldRank ? "rank_reward_up" : l_rank > i_oldRank ? "rank_reward_down" : "rank_reward_rank", l_rank + "");
		m_stars.text = Text("rank_reward_stars", new List<string>() { l_score + "", l_maxScore + "" });
		Open();
	}

	private void showStars(int i_maxScore, int i_score) {
		ClearRows();
		m_starRow.Clear();
		for (int l_i = 0; l_i < i_maxScore; l_i++) {
			GameObject l_go = AddRow("Star" + (l_i + 1));
			RankingStar l_star = l_go.AddComponent<RankingStar>();
			l_star.darkStar = addSprite(l_go, "DarkStar", "star_dark");
			l_star.yellowStar = addSprite(l_go, "YellowStar", "star_yellow");
			if (l_i < i_score) {
				l_star.showYellowStar();
			} else {
				l_star.removeYellowStar();
			}
			m_starRow.Add(l_star);
		}
	}

	private static UISprite addSprite(GameObject i_parent, string i_name, string i_sprite) {
		GameObject l_go = new GameObject(i_name);
		l_go.transform.parent = i_parent.transform;
		UISprite l_sprite = l_go.AddComponent<UISprite>();
		l_sprite.spriteName = i_sprite;
		return l_sprite;
	}
}
