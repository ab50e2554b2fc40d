// Stand-in for the Google Play in-app billing plug-in: answers unpaid (every purchase fails with BillingUnavailable, the
// inventory holds nothing). Only a test that sets GoogleIAB.testPaid gets paid purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase {
	public enum GooglePurchaseState { purchased, cancelled, refunded }

	public string productId;
	public string orderId;
	public string purchaseToken;
	public GooglePurchaseState purchaseState;

	public GooglePurchaseState getPurchaseState() {
		return purchaseState;
	}

	public string getSku() {
		return productId;
	}
}

public class GoogleSkuInfo {
	public string productId;
}

public class BillingResult {
	public enum BillingResponse { Ok = 0, UserCanceled = 1, BillingUnavailable = 3, ItemUnavailable = 4, Error = 6, ItemAlreadyOwned = 7 }

	readonly BillingResponse m_response;

	public BillingResult(BillingResponse i_response) {
		m_response = i_response;
	}

	public bool isSuccess() {
		return m_response == BillingResponse.Ok;
	}

	public BillingResponse getResponse() {
		return m_response;
	}

	public override string ToString() {
		return "BillingResult " + m_response;
	}
}

public static class GoogleIAB {
	public static bool testPaid;
	public static event Action<BillingResult, GooglePurchase> purchaseProductEvent;
	internal static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

	/// <summary>
	/// Does nothing in this stub, where the plug-in's init connects to the billing service.
	/// </summary>
	public static void init(string i_publicKey) {
	}

	public static void enableLogging(bool i_shouldEnable) {
	}

	public static void setSecretCode(string i_code) {
	}

	public static void consumeProduct(string i_sku) {
		s_owned.RemoveAll(l => l.productId == i_sku);
	}

	public static void purchaseProduct(string i_sku, Action<GooglePurchase> i_callback = null) {
		if (!testPaid) {
			Debug.Log("Google billing: " + i_sku + " not paid (billing unavailable)");
			if (purchaseProductEvent != null) purchaseProductEvent(new BillingResult(BillingResult.BillingResponse.BillingUnavailable), null);
			return;
		}
		GooglePurchase l_purchase = new GooglePurchase {
			productId = i_sku,
			orderId = Guid.NewGuid().ToString(),
			purchaseToken = Guid.NewGuid().ToString(),
			purchaseState = GooglePurchase.GooglePurchaseState.purchased
		};
		s_owned.Add(l_purchase);
		if (i_callback != null) i_callback(l_purchase);
		else if (purchaseProductEvent != null) purchaseProductEvent(new BillingResult(BillingResult.BillingResponse.Ok), l_purchase);
	}
}

public static class GoogleIABManager {
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	public static void evaluateDeferredPurchases() {
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(GoogleIAB.s_owned), new List<GoogleSkuInfo>());
	}
}
