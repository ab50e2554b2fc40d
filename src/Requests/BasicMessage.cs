/*
 * Defines the request and response bodies for ending a match. Each request class carries a Request
 * attribute naming its call and a policy, and its response class carries a Response attribute with
 * the same name. The singleplayer win is marked OFFLINE_ENABLED and the multiplayer end
 * FORCE_ONLINE.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using System.Collections.Generic;

namespace Requests
{
    [Request("wonSingleplayer", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class WonSingleplayerReq : BaseRequest
    {
        public CardDO cardReward;

        public string shardRewardType;

        public long saltAmount;

        public long shardAmount;
        
        public long winTimestamp;
    }

    [Response("wonSingleplayer")]
    public class WonSingleplayerRes : BaseResponse
    {
        public CardDO cardReward;

        public long saltReward;

        public long saltAmount;

        public long shardAmount;

        public string shardRewardType;

        /// <summary>
        /// Only the singleplayer response carries the full card list and resources; the multiplayer
        /// response returns the reward fields alone.
        /// </summary>
        public List<CardDO> cards;
        
        public ResourceDO resources;
    }

    [Request("mpEnd", EnumRequestPolicy.FORCE_ONLINE)]
    public class MultiplayerEndReq : BaseRequest
    {
        public bool win;
        public bool ranked;

        public CardDO cardReward;

        public string shardRewardType;

        public long saltAmount;

        public long shardAmount;
    }

    [Response("mpEnd")]
    public class MultiplayerEndRes : BaseResponse
    {
        public CardDO cardReward;

        public long saltReward;

        public long saltAmount;

        public long shardAmount;

        public string shardRewardType;
    }
}
