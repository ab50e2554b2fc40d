using UnityEngine;

/// <summary>
/// The tutorial's pointer: sits beside the object to use, facing it, and names it on its label; it hides once that object is gone.
/// </summary>
public class TutorialArrow : MonoBehaviour {

	public enum DIR { LEFT, RIGHT, UP, DOWN }

	private const float DISTANCE = 0.6f;

	private static readonly Vector3[] OFFSETS = { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(0f, 0f, -1f) };

	private UILabel m_label;
	private GameObject m_target;

	void Awake() {
		m_label = gameObject.AddComponent<UILabel>();
	}

	void Update() {
		if (m_target == null) {
			gameObject.SetActive(false);
		}
	}

	public void direct(GameObject i_target, DIR i_dir) {
		m_target = i_target;
		Vector3 l_offset = OFFSETS[(int)i_dir];
		transform.position = i_target.transform.position + l_offset * DISTANCE;
		transform.rotation = Quaternion.LookRotation(-l_offset, Vector3.up);
		m_label.text = "-> " + i_target.name;
		gameObject.SetActive(true);
	}
}
