/*
 * Request carrying the card ids picked for the active deck, sent as setActiveDeck with offline use
 * enabled.
 */
using System;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using System.Collections.Generic;

namespace Requests {
    [Request("setActiveDeck", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class SetActiveDeckReq : BaseRequest {
		public List<String> cardsPicked;
    }
}
