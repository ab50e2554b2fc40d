/*
 * Defines the charPick request, usable offline, and its response, each carrying a character
 * number.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Request("charPick", EnumRequestPolicy.OFFLINE_ENABLED)]
	public class CharPickReq : BaseRequest
	{
		public int chr;

	}

	[Response("charPick")]
	public class CharPickRes : BaseResponse
	{
		public int chr;
	}
}
