/*
 * Request registered as facebookUpdate under FORCE_ONLINE policy, carrying fbId, a friend list and
 * a force flag.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Request("facebookUpdate", EnumRequestPolicy.FORCE_ONLINE)]
	public class FacebookUpdateReq:BaseRequest
	{	
		public string fbId;
        public List<string> friends;
        public bool force;
	}
}
