using UnityEngine;

/// <summary>
/// A message over the screen while the game is busy (data sync); no buttons.
/// </summary>
public class ModularPanel : UIPanel<ModularPanel> {

	private UILabel m_message;

	protected override void Build() {
		m_message = AddLabel("Message", string.Empty);
	}

	public void show(string i_message) {
		m_message.text = i_message;
		Open();
	}

	public void hide() {
		Hide();
	}
}
