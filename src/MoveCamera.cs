using UnityEngine;

/// <summary>
/// Marks a scripted camera move; CameraController ignores drags while it is true.
/// </summary>
public class MoveCamera : MonoBehaviour {

	public bool moving;
}
