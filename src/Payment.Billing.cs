/*
 * Runs the Google Play billing side of Payment. Start sets up billing with the Android key from
 * IABConfig and subscribes to inventory results. Every purchase in those results is sent for
 * receipt validation, and each validated one credits money and is consumed. A new purchase stores
 * the product and its currency type, shows the loading panel and starts the billing flow. On
 * success it shows the currency content popup, calls the caller's callback and consumes the SKU.
 * m_executedPurchase gates the purchase result handler and OnConfirmPurchase so each acts once per
 * purchase.
 */
using System;
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Requests;
using UnityEngine;

public partial class Payment : ManagerBase<Payment> {

	Dictionary<string, int> m_productPrices;
	int m_currentPurchases;
	string m_productType;
	string m_currencyType;
	Action<string, GooglePurchase> m_purchase;
	GooglePurchase m_purchaseAlreadyConfirmed;
	Action<GooglePurchase> m_ok;

	void Start() {
		initInventory();
	}

	void initInventory() {
		// IABConfig.config must already be set by IABConfig.Start when this runs, or this line
		// throws a NullReferenceException.
		GoogleIAB.init(IABConfig.config.GetAndroidKey());
		
		GoogleIABManager.queryInventorySucceededEvent += queryInventoryHandler;

        GoogleIAB.enableLogging (true);
	}
	
    void queryInventoryHandler(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuInfoList) {
        m_currentPurchases = purchaseList.Count - 2;
		m_executedPurchase = true;

        processOldPurchases(purchaseList);
	}

    void processQueryInventoryFailedEvent(string error) {
    }

	public void OnConfirmPurchase(BaseResponse i_res) {
		if (m_executedPurchase) {
			CurrencyData l_cur = ResourceManager.Instance().GetCurrency(m_currencyType);
			// The content index is m_currentPurchases + 1, where m_currentPurchases comes from the
			// last inventory query.
			PopupPanel.Instance.showPopup(m_currencyType, l_cur.GetContent(m_currentPurchases + 1));

			if (m_purchase != null) {
				m_purchase(m_productType, m_purchaseAlreadyConfirmed);
			}
			GoogleIAB.consumeProduct(m_productType);
			m_executedPurchase = false;

        }
	}

    void setInventory(string i_inventoryName) {
        m_productType = i_inventoryName;
        // The currency type is the SKU prefix before the first underscore, upper-cased.
        m_currencyType = IABConfig.config.GetCurrencyTypeFromSku(i_inventoryName);
    }

	// Purchase

    void purchaseProduct(Action i_noPopup, Action<GooglePurchase> i_ok, string i_productType, string i_smallImageUrl, string i_largeImageUrl) {
		// Kept in a field because the billing result handler reads it after this method has
		// returned.
		m_ok = i_ok;
	    m_executedPurchase = true;
	    LoadingPanel.Instance.Show();
        GoogleIAB.purchaseProductEvent += delegate(BillingResult i_billingResult, GooglePurchase i_purchase) {
            OnPurchaseProductEvent(i_billingResult, i_purchase, i_smallImageUrl, i_largeImageUrl);
		};
		GoogleIAB.setSecretCode(i_productType);
        GoogleIAB.purchaseProduct(i_productType, i_purchase => processPurchase(i_purchase, m_productType, m_ok));
    }
	
	// Confirm
	public void confirmAllPromos() {
	}
	
	bool m_executedPurchase;
    /// <summary>
    /// The flag makes this handler act once per purchase, even though each purchase call adds
    /// another delegate to purchaseProductEvent.
    /// </summary>
    void OnPurchaseProductEvent(BillingResult i_billingResult, GooglePurchase i_purchase, string i_smallImageUrl, string i_largeImageUrl) {
		if (m_executedPurchase) {
			m_executedPurchase = false;
            LoadingPanel.Instance.Hide();
            // A cancelled purchase shows the loading panel again and starts another purchase flow
            // with a fixed product id; its result comes back through this handler.
            if (i_purchase != null && i_purchase.getPurchaseState().Equals(GooglePurchase.GooglePurchaseState.cancelled)) {
                LoadingPanel.Instance.Show();
                GoogleIAB.purchaseProductEvent += delegate(BillingResult i_billingResult2, GooglePurchase i_purchase2) {
                    OnPurchaseProductEvent(i_billingResult2, i_purchase2, i_smallImageUrl, i_largeImageUrl);
                };
                GoogleIAB.setSecretCode("");
                GoogleIAB.purchaseProduct("maverick.all");
            }
            else
            {
                if (i_billingResult.isSuccess())
                {
                    processPurchase(i_purchase, m_productType, m_ok, i_smallImageUrl, i_largeImageUrl);
				} else {
					// ItemAlreadyOwned is only logged; any other failure also shows the shop error
					// popup.
					if (i_billingResult.getResponse() != BillingResult.BillingResponse.ItemAlreadyOwned) {
						PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("error_title"), null, LocalizationMan.Instance().GetValue("shop_error_desc"), null);
					}
					Debug.LogError("Billing error: " + i_billingResult);
				}
			}
		}
	}
	
	List<GooglePurchase> m_oldPromoPurchases;
	
	void processOldPurchases(List<GooglePurchase> i_purchases) {
		m_oldPromoPurchases = new List<GooglePurchase>();
		foreach (GooglePurchase l_pur in i_purchases) {
			Server.Instance().Request(new ValidateReceiptReq(l_pur), processOldPurchasesConfirm, i_ex => Debug.LogError("Error confirming purchase: " + i_ex));
		}
	}
	
	void processOldPurchasesConfirm(BaseResponse i_res) {
		ValidateReceiptRes l_ret = (ValidateReceiptRes)i_res;
		if (l_ret.success) {
			Response l_resp = l_ret.response;
			Dictionary<string, object> l_respDic = (Dictionary<string, object>)l_resp.status;
			// The purchase counts as valid only when the status code is 0 and the valid field
			// equals PaymentRequest.VALID_TRUE. The casts expect a string-keyed status dictionary
			// with a long code.
			if ((long)l_respDic[PaymentRequest.CODE] == 0 && ((string)l_respDic[PaymentRequest.VALID]).Equals(PaymentRequest.VALID_TRUE)) {
				UserDO l_user = (UserDO)l_respDic[PaymentRequest.USER];
				// Only a positive m_money from the returned user is added to resources.
				if (l_user.m_money > 0) {
					ResourceManager.Instance().AddMoney(l_user.m_money);
				}
				GoogleIAB.consumeProduct(l_ret.transaction.productId);
				m_oldPromoPurchases.Add(l_ret.transaction);
			} else {
				Debug.LogError("Error confirming purchase: " + l_respDic[PaymentRequest.RETURNVALUE]);
			}
		}
	}
	
	// Purchase flow
	
    void processPurchase(GooglePurchase i_purchase, string i_skuInfo, Action<GooglePurchase> i_purchaseOk, string i_smallImageUrl = null, string i_largeImageUrl = null) {
		// In the cancelled state, evaluation waits for the pending-purchase warning's callback.
		if (i_purchase.getPurchaseState().Equals(GooglePurchase.GooglePurchaseState.cancelled)) {
            LoadingPanel.Instance.Hide();
			PopupPanel.Instance.showWarningPanel(null, () => {
				evaluatePurchase(i_purchase, i_purchaseOk);
			}, LocalizationMan.Instance().GetValue("shop_pending_enter_again_desc"), null);
		} else {
			evaluatePurchase(i_purchase, i_purchaseOk, i_smallImageUrl, i_largeImageUrl);
		}
	}

	/// <summary>
	/// Relies on m_currencyType from setInventory and m_currentPurchases from the inventory query;
	/// the callback runs before the SKU is consumed.
	/// </summary>
	void evaluatePurchase(GooglePurchase i_purchase, Action<GooglePurchase> i_purchaseOk, string i_smallImageUrl = null, string i_largeImageUrl = null) {
		CurrencyData l_cur = ResourceManager.Instance().GetCurrency(m_currencyType);
        PopupPanel.Instance.showPopup(m_currencyType, l_cur.GetContent(m_currentPurchases + 1), i_smallImageUrl, i_largeImageUrl);
		if (i_purchaseOk != null) {
			i_purchaseOk(i_purchase);
		}
		GoogleIAB.consumeProduct(i_purchase.getSku());
	}
}
