/*
 * Defines the online-only SyncUserData request, which is empty, and its response returning the
 * full user record.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;

namespace Requests
{
	[Request("SyncUserData", EnumRequestPolicy.FORCE_ONLINE)]
	public class SyncUserReq : BaseRequest
	{

	}

	[Response("SyncUserData")]
	public class SyncUserRes : BaseResponse
	{
		public UserDO user;
	}
}
