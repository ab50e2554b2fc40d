/*
 * Reply to setActiveDeck holding the list of active card ids returned by the server.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests {
    [Response("setActiveDeck")]
    public class SetActiveDeckRes : BaseResponse {
        public List<string> activeDeck;
    }
}
