public class ShopManager {

	public static readonly ShopManager Instance = new ShopManager();

	/// <summary>
	/// Only hands the SKU to GoogleIAB.consumeProduct; no local state changes.
	/// </summary>
	public void ConsumeItem(string i_sku) {
		GoogleIAB.consumeProduct(i_sku);
	}
}
