using UnityEngine;

/// <summary>
/// Attach this script to a button and it will activate the specified object(s) when the button gets clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	/// <summary>
	/// Sets the target to the chosen state, not a toggle; with no target nothing happens.
	/// </summary>
	void OnClick () { if (target != null) NGUITools.SetActive(target, state); }
}
