using UnityEngine;

/// <summary>
/// Floating battle numbers: "-N" (damage) or "+N" (heal) over a card, rising, then removed.
/// </summary>
public static class Indicator {

	private const float RISE = 1.5f;
	private const float TIME = 1f;

	public static void damage(int i_amount, GameObject i_target) {
		show("-" + i_amount, Color.red, i_target);
	}

	public static void heal(int i_amount, GameObject i_target) {
		show("+" + i_amount, new Color(0f, 1f, 0f), i_target);
	}

	private static void show(string i_text, Color i_color, GameObject i_target) {
		GameObject l_go = new GameObject("Indicator");
		// Starts one unit above the target and rises RISE units over TIME seconds; the object is
		// destroyed when the move completes.
		l_go.transform.position = i_target.transform.position + Vector3.up;
		UILabel l_label = l_go.AddComponent<UILabel>();
		l_label.text = i_text;
		l_label.color = i_color;
		LeanTween.move(l_go, l_go.transform.position + Vector3.up * RISE, TIME).setOnComplete(delegate {
			Object.Destroy(l_go);
		});
	}
}
