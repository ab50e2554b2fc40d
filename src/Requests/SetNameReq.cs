/*
 * Defines the setName request, which is forced online, and its response echoing the name.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Request("setName", EnumRequestPolicy.FORCE_ONLINE)]
	public class SetNameReq : BaseRequest
	{
		public string name;
	}

	[Response("setName")]
	public class SetNameRes : BaseResponse
	{
		public string name;
	}
}
