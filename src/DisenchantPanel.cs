using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;

/// <summary>
/// The player's cards, each with a disenchant button; CraftManager refuses the active ones.
/// </summary>
public class DisenchantPanel : UIPanel<DisenchantPanel> {

	protected override void Build() {
		AddLabel("Title", Text("disenchant_title"));
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void Show(List<CardDO> i_cards) {
		ClearRows();
		for (int l_i = 0; l_i < i_cards.Count; l_i++) {
			CardDO l_card = i_cards[l_i];
			GameObject l_row = AddRow("Card" + (l_i + 1));
			string l_desc = "[" + (l_i + 1) + "] " + RewardsView.CardText(l_card);
			// Active cards are only marked; their button stays and CraftManager refuses the
			// disenchant.
			if (ManagerBase<DeckManager>.Instance().IsActiveCard(l_card.m_id)) {
				l_desc += " " + Text("card_in_deck");
			}
			AddLabel(l_row, "Description", l_desc);
			AddButton(l_row, "DisenchantButton", Text("disenchant_btn", (l_i + 1) + ""), delegate {
				// l_card is declared inside the loop, so each button keeps its own card.
				Hide();
				ManagerBase<CraftManager>.Instance().DisenchantCard(l_card.m_id);
			});
		}
		Open();
	}
}
