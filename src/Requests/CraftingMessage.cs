/*
 * Defines four crafting calls: craftCard, completeCard, disenchantCard and finishWithSalt. Each
 * request class is paired by name with a response class through the Request and Response
 * attributes. All four requests are marked OFFLINE_ENABLED, and each carries a long time field
 * next to the type or card it acts on. The responses return the type together with an updated
 * floor, card list or resources.
 */
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using System.Collections.Generic;

namespace Requests
{
    [Request("craftCard", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class CardCraftReq : BaseRequest
    {
        public string type;
        public int level;
        public long startTime;
    }

    [Response("craftCard")]
    public class CardCraftRes : BaseResponse
    {
        public string type;

        public ResourceDO resources;

        public CraftingFloorDO floor;
    }

    [Request("completeCard", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class CompleteCardReq : BaseRequest
    {
        public long completeTime;
        public string type;
        public CardDO requestCard;
        public int adjustment;
    }

    [Response("completeCard")]
    public class CompleteCardRes : BaseResponse
    {
        public string type;
        public CardDO craftedCard;
        public List<CardDO> cards;
    }

    [Request("disenchantCard", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class DisenchantCardReq : BaseRequest
    {
        public string cardId;
        public long disenchTime;
    }

    [Response("disenchantCard")]
    public class DisenchantCardRes : BaseResponse
    {
        public List<CardDO> cards;
        public ResourceDO resources;
        public string type;
    }

    [Request("finishWithSalt", EnumRequestPolicy.OFFLINE_ENABLED)]
    public class FinishWtSaltReq : BaseRequest
    {
        public string type;
        public long finishTime;
        /// <summary>
        /// The request names the salt amount saltAmt, and the response returns a field with the
        /// same name.
        /// </summary>
        public long saltAmt;
    }

    [Response("finishWithSalt")]
    public class FinishWtSaltRes : BaseResponse
    {
        public string type;

        public long saltAmt;

        public CraftingFloorDO floor;

        public ResourceDO resources;
    }
}
