using UnityEngine;

/// <summary>
/// Loading screen shown during scene loads and purchases; a negative progress shows no percentage.
/// </summary>
public class LoadingPanel : UIPanel<LoadingPanel> {

	private UILabel m_label;

	protected override void Build() {
		m_label = AddLabel("Loading", string.Empty);
	}

	public void Show(float i_progress = -1f) {
		m_label.text = i_progress < 0f ? Text("loading") : Text("loading_progress", Mathf.RoundToInt(i_progress * 100f) + "");
		Open();
	}

	public bool IsVisible() {
		return IsOpen();
	}
}
