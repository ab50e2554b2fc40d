using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;

/// <summary>
/// Picks the battle deck: rows toggle cards in and out, starting from the active deck; the deck is
/// confirmed only with exactly DECK_SIZE cards picked.
/// </summary>
public class DeckManagementPanel : UIPanel<DeckManagementPanel> {

	public const int DECK_SIZE = 3;

	private UILabel m_count;
	private UIButton m_confirm;
	private List<CardDO> m_cards = new List<CardDO>();
	private List<string> m_picked = new List<string>();
	private List<UILabel> m_rowLabels = new List<UILabel>();

	protected override void Build() {
		AddLabel("Title", Text("deck_title"));
		m_count = AddLabel("Count", string.Empty);
		m_confirm = AddButton("ConfirmButton", Text("deck_confirm_btn"), confirm);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show(List<CardDO> i_cards) {
		// Copied, so later changes to the caller's list cannot shift the rows against m_cards.
		m_cards = new List<CardDO>(i_cards);
		m_picked.Clear();
		foreach (CardDO l_card in m_cards) {
			// Active cards are taken in list order and capped at DECK_SIZE, so more active cards
			// than that never overfill the pick.
			if (ManagerBase<DeckManager>.Instance().IsActiveCard(l_card.m_id) && m_picked.Count < DECK_SIZE) {
				m_picked.Add(l_card.m_id);
			}
		}
		ClearRows();
		m_rowLabels.Clear();
		for (int l_i = 0; l_i < m_cards.Count; l_i++) {
			// Copied per row: a for loop variable is shared, so capturing l_i would give every
			// button the final index.
			int l_index = l_i;
			GameObject l_row = AddRow("Card" + (l_i + 1));
			m_rowLabels.Add(AddLabel(l_row, "Description", string.Empty));
			AddButton(l_row, "PickButton", Text("deck_pick_btn", (l_i + 1) + ""), delegate { toggle(l_index); });
		}
		refresh();
		Open();
	}

	private void toggle(int i_index) {
		string l_id = m_cards[i_index].m_id;
		if (m_picked.Contains(l_id)) {
			m_picked.Remove(l_id);
		} else if (m_picked.Count < DECK_SIZE) {
			m_picked.Add(l_id);
		}
		refresh();
	}

	private void refresh() {
		for (int l_i = 0; l_i < m_cards.Count; l_i++) {
			string l_desc = "[" + (l_i + 1) + "] " + RewardsView.CardText(m_cards[l_i]);
			m_rowLabels[l_i].text = m_picked.Contains(m_cards[l_i].m_id) ? l_desc + " " + Text("deck_picked") : l_desc;
		}
		m_count.text = Text("deck_count", new List<string>() { m_picked.Count + "", DECK_SIZE + "" });
		m_confirm.isEnabled = m_picked.Count == DECK_SIZE;
	}

	private void confirm() {
		// Checked here too, not only through the button's disabled state.
		if (m_picked.Count != DECK_SIZE) {
			return;
		}
		Hide();
		ManagerBase<DeckManager>.Instance().SetActiveCards(new List<string>(m_picked));
	}
}
