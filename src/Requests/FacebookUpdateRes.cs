/*
 * Response to the facebookUpdate request, returning fbId, an existingUser summary and summaries of
 * friends.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Response("facebookUpdate")]
	public class FacebookUpdateRes:BaseResponse
	{
		public string fbId;
		public UserSummary existingUser;
        public List<UserSummary> friends;
	}
}
