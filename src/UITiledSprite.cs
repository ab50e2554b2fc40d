using UnityEngine;

/// <summary>
/// Basic sprite class.
/// </summary>

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
	/// <summary>
	/// Fixed to Tiled, overriding the Sliced type of its parent.
	/// </summary>
	override public Type type { get { return Type.Tiled; } }
}
