using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// Chooses the kind of battle: solo against the AI, friendly or ranked matchmaking.
/// </summary>
public class BattleSelectionPanel : UIPanel<BattleSelectionPanel> {

	protected override void Build() {
		AddLabel("Title", Text("battle_select_title"));
		AddButton("SoloButton", Text("battle_select_solo_btn"), delegate {
			// Each choice hides this panel before handing over, so it is not left open under the
			// battle or matchmaking flow.
			Hide();
			ManagerBase<SingleplayerManager>.Instance().GotoBattle();
		});
		AddButton("FriendlyButton", Text("battle_select_friendly_btn"), delegate {
			Hide();
			ManagerBase<MultiplayerManager>.Instance().RequestFriendlyMatch();
		});
		AddButton("RankedButton", Text("battle_select_ranked_btn"), delegate {
			Hide();
			ManagerBase<MultiplayerManager>.Instance().RequestRankedMatch();
		});
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	public void show() {
		Open();
	}
}
