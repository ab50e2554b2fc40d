/*
 * Holds one shop entry's widgets and, on a button click, plays a click sound and passes the stored
 * item name to a callback.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {

	public UILabel label_Title;
	public UILabel label_Desc;
	public UIButton button;
	public UISprite picture;
	public UILabel buttonLabel;

	/// <summary>
	/// Static, so the latest callback registered by any ShopItem serves every item.
	/// </summary>
	private static System.Action<string> onShopItemClick;

	public string shopItemName;

	public void setItemName(string name) {
		shopItemName = name;
	}

	public void addShopItemCallback(System.Action<string> callback) {
		onShopItemClick = callback;
		EventDelegate.Add (button.onClick, onClick);
	}

	public void onClick() {
		Audio.Instance().PlayEffect(Effect.CLICK);
		// With no callback set, a click only plays the sound and logs.
		if (onShopItemClick == null) {
			Debug.Log("Shop item click callback can't be null");
		} else {
			onShopItemClick(shopItemName);
		}
	}
}
