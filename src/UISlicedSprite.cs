using UnityEngine;

/// <summary>
/// Basic sprite class.
/// </summary>

[ExecuteInEditMode]
public class UISlicedSprite : UISprite
{
	/// <summary>
	/// Fixed to Sliced, whatever type is set in the inspector.
	/// </summary>
	override public Type type { get { return Type.Sliced; } }
}
