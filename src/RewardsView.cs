using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;

/// <summary>
/// Shows what the player just got: salt, shards of a type and a card, each only when given.
/// </summary>
public class RewardsView : UIPanel<RewardsView> {

	protected override void Build() {
		AddLabel("Title", Text("rewards_title"));
		AddButton("CloseButton", Text("rewards_close_btn"), Close);
	}

	public void Show(string i_shardType, int i_shardAmount, int i_saltAmount, CardDO i_card) {
		ClearRows();
		if (i_saltAmount > 0) {
			AddLabel(AddRow("Salt"), "Amount", Text("rewards_salt", i_saltAmount + ""));
		}
		if (i_shardAmount > 0 && !string.IsNullOrEmpty(i_shardType)) {
			AddLabel(AddRow("Shards"), "Amount", Text("rewards_shards", new List<string>() { i_shardAmount + "", Text("card_type_" + i_shardType.ToLower()) }));
		}
		if (i_card != null) {
			AddLabel(AddRow("Card"), "Card", CardText(i_card));
		}
		Open();
	}

	public void Close() {
		Hide();
	}

	/// <summary>"Wolf (fable, level 3)": the text the card panels show for a card.</summary>
	public static string CardText(CardDO i_card) {
		return Text("card_desc", new List<string>() { Artwork.getTitle((EnumArtwork)i_card.m_artwork), Text("card_type_" + i_card.m_type.ToLower()), i_card.m_level + "" });
	}
}
