/*
 * Public entry points of Payment. processPurchaseAsync sets the product and currency type and
 * starts a Google Play purchase. On success, the purchase reports the transaction to the caller
 * and sends it to the server in a PurchaseSaltReq. ProcessPurchaseFyberAsync opens an offer wall
 * and turns each reported reward into a PurchasingCurrencies event. Regaining focus re-checks
 * deferred purchases unless the loading panel is up.
 */
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;

using System;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Requests;
using com.fyber.plugins.unity;

public partial class Payment : ManagerBase<Payment> {

    public event EventHandler InventoryQueryFinished;
    public event System.EventHandler PurchasingCurrencies;
	
	protected Payment() {}
	
	void OnApplicationFocus(bool i_focused) {
		// Skipped while the loading panel is visible, as purchaseProduct shows it during an active
		// purchase.
		if (i_focused && !LoadingPanel.Instance.IsVisible()) {
			GoogleIABManager.evaluateDeferredPurchases();
		}
	}

    public void processPurchaseAsync(Action<BaseResponse> i_confirm, Action<RemoteException> i_cancel, System.Action<string, GooglePurchase> i_purchase, string i_inventoryName, string i_smallImageUrl, string i_largeImageUrl) {
        setInventory(i_inventoryName);
        purchaseProduct(() => {
            processFyberResponse(null);
        }
, (i_transaction) => {
            PurchaseSaltReq _request = new PurchaseSaltReq();
            _request.androidTransaction = i_transaction;
            i_purchase(i_inventoryName, i_transaction);
            Server.Instance().Request(_request, i_confirm, i_cancel);
        }, i_inventoryName, i_smallImageUrl, i_largeImageUrl);
    }


    public void ProcessPurchaseFyberAsync(Action<BaseResponse> i_confirm, Action<RemoteException> i_cancel, System.Action<string, GooglePurchase> i_purchase)
    {
        var urlHelper = new UrlHelper();
        urlHelper.OfferWall();

        FyberPlugin.SetRewardListener((string currencyName, double currencyAmount, bool engagementMetricsUpdated, string transactionId, string signature) =>
        {
            processFyberResponse(System.Convert.ToInt32(currencyAmount));
        });
    }

    void processFyberResponse(object i_currencyAmount)
    {
        if(i_currencyAmount != null)
        {
            // The reward amount is scaled by 100 and passed as the event sender, e.g. 5 gives 500;
            // a null amount shows the try-later warning instead.
            var amount = Convert.ToInt32(i_currencyAmount.ToString()) * 100;
            if (PurchasingCurrencies != null)
            {
                PurchasingCurrencies(amount, EventArgs.Empty);
            }
        }
        else
        {
            PopupPanel.Instance.showWarningPanel(null, null, LocalizationMan.Instance().GetValue("shop_pending_enter_later_desc"), LocalizationMan.Instance().GetValue("shop_pending_enter_later_but"));
        }
    }
}
