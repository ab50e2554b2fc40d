/*
 * Defines the getFriendList request, which sends no fields, and its response holding the friend
 * summaries.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Request("getFriendList", EnumRequestPolicy.SKIP_IF_OFLINE)]
	public class GetFriendListReq : BaseRequest
	{
	}

	[Response("getFriendList")]
	public class GetFriendListRes : BaseResponse
	{
		public List<UserSummary> friends;
	}
}
