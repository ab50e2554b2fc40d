using System.Collections.Generic;
using JsonFx;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;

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

	/// <summary>
	/// The status arrives as plain JSON values; its user entry is turned back into the UserDO that Payment reads.
	/// </summary>
	public class Response
	{
		Dictionary<string, object> m_status;

		public object status
		{
			get { return m_status; }
			set
			{
				// Throws InvalidCastException unless the value is a Dictionary<string, object>;
				// null stays null.
				m_status = (Dictionary<string, object>)value;
				if (m_status != null && m_status.ContainsKey(PaymentRequest.USER))
				{
					// The JSON round trip turns plain values into a UserDO; Payment's cast to
					// UserDO fails without it.
					m_status[PaymentRequest.USER] = JsonReader.Deserialize<UserDO>(JsonWriter.Serialize(m_status[PaymentRequest.USER]));
				}
			}
		}
	}

	public static class PaymentRequest
	{
		public const string CODE = "code";
		public const string VALID = "valid";
		/// <summary>
		/// Compared as a string: Payment casts the valid field to string.
		/// </summary>
		public const string VALID_TRUE = "true";
		public const string USER = "user";
		public const string RETURNVALUE = "returnValue";
	}
}
