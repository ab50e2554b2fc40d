using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// A row per store product bought through Payment; the server's answer goes to ResourceManager's own purchase handlers.
/// </summary>
public class ShopPanel : UIPanel<ShopPanel> {

	protected override void Build() {
		AddLabel("Title", Text("shop_title"));
		// One row per configured SKU; row name and text keys derive from it, e.g. "shop_item_" +
		// sku.
		foreach (string l_sku in Config.STORE_PRODUCT_IDS) {
			GameObject l_row = AddRow(l_sku);
			ShopItem l_item = l_row.AddComponent<ShopItem>();
			l_item.label_Title = AddLabel(l_row, "Title", Text("shop_item_" + l_sku));
			l_item.button = AddButton(l_row, "BuyButton", Text("shop_buy_btn", l_item.label_Title.text), null);
			l_item.buttonLabel = l_item.button.GetComponent<UILabel>();
			l_item.setItemName(l_sku);
			l_item.addShopItemCallback(buy);
		}
		AddButton("OfferWallButton", Text("shop_offerwall_btn"), offerWall);
		AddButton("CloseButton", Text("panel_close_btn"), Hide);
	}

	/// <summary>
	/// Touches IABConfig and Payment before opening, so both instances exist before any buy button
	/// can be pressed.
	/// </summary>
	public void Show() {
		IABConfig.Instance();
		Payment.Instance();
		Open();
	}

	void buy(string i_sku) {
		Payment.Instance().processPurchaseAsync(ResourceManager.Instance().OnPurchaseSaltResponse, ResourceManager.Instance().OnException, delegate {}, i_sku, null, null);
	}

	void offerWall() {
		Payment.Instance().ProcessPurchaseFyberAsync(ResourceManager.Instance().OnPurchaseSaltResponse, ResourceManager.Instance().OnException, delegate {});
	}
}
