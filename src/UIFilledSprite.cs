using UnityEngine;

/// <summary>
/// Basic sprite class.
/// </summary>

[ExecuteInEditMode]
public class UIFilledSprite : UISprite
{
	/// <summary>
	/// Fixed to Filled, whatever type is set in the inspector.
	/// </summary>
	override public Type type { get { return Type.Filled; } }
}
