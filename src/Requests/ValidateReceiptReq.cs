using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Request("validateReceipt", EnumRequestPolicy.FORCE_ONLINE)]
	public class ValidateReceiptReq : BaseRequest
	{
		public GooglePurchase purchase;

		public ValidateReceiptReq()
		{
		}

		public ValidateReceiptReq(GooglePurchase i_purchase)
		{
			purchase = i_purchase;
		}
	}

	[Response("validateReceipt")]
	public class ValidateReceiptRes : BaseResponse
	{
		public Response response;
		public GooglePurchase transaction;
	}

	public class Response
	{
		public object status;
	}

	public static class PaymentRequest
	{
		public const string CODE = "code";
		public const string VALID = "valid";
		public const string VALID_TRUE = "true";
		public const string USER = "user";
		public const string RETURNVALUE = "returnValue";
	}
}
