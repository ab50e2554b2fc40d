/*
 * Request body carrying a Google Play purchase for the purchaseSalt call, sent under the
 * FORCE_ONLINE policy.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests {
	[Request("purchaseSalt", EnumRequestPolicy.FORCE_ONLINE)]
	public class PurchaseSaltReq : BaseRequest {
		public GooglePurchase androidTransaction;
	}
}
