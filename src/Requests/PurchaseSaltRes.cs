/*
 * Response to purchaseSalt; ResourceManager.OnPurchaseSaltResponse consumes skuId, adds saltAmount
 * when positive and adds cardReward when non-null.
 */
using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;

namespace Requests
{
	[Response("purchaseSalt")]
	public class PurchaseSaltRes : BaseResponse
	{		
		public long saltAmount;
		public CardDO cardReward;
		public List<CardDO> cards;
		public ResourceDO resources;

		public string trxId;
		public string skuId;
	}
}
