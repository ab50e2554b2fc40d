using System;
using System.Collections.Generic;
using Requests;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;

namespace Telsalia.Gram.Tower.Framework.LocalBackend
{
	public class RuleException : Exception
	{
		public readonly RemoteException Remote;

		public RuleException(string i_type, string i_message) : base(i_message)
		{
			// rootCause repeats the type; errorCode is 1 through this constructor.
			Remote = new RemoteException(i_type, i_message, i_type);
		}
	}

	/// <summary>
	/// The offline-enabled requests answered from a user and the card data, read-only: the client's
	/// LocalBackend and the game server both answer through Answer; the server stores with Apply.
	/// </summary>
	public static class Rules
	{
		public const string SALT = "SALT";
		public const string COMMON = "COMMON";

		/// <summary>
		/// Never changes i_user: lists and resources in responses are new copies; Apply does the
		/// mutation.
		/// </summary>
		public static BaseResponse Answer(UserDO i_user, List<CardData> i_cardData, BaseRequest i_request)
		{
			if (i_request is CharPickReq)
			{
				CharPickRes l_res = new CharPickRes();
				l_res.chr = ((CharPickReq)i_request).chr;
				return done(l_res);
			}
			if (i_request is SetActiveDeckReq)
			{
				return setActiveDeck(i_user, (SetActiveDeckReq)i_request);
			}
			if (i_request is CardCraftReq)
			{
				return craft(i_user, i_cardData, (CardCraftReq)i_request);
			}
			if (i_request is CompleteCardReq)
			{
				return complete(i_user, (CompleteCardReq)i_request);
			}
			if (i_request is DisenchantCardReq)
			{
				return disenchant(i_user, i_cardData, (DisenchantCardReq)i_request);
			}
			if (i_request is FinishWtSaltReq)
			{
				return finish(i_user, i_cardData, (FinishWtSaltReq)i_request);
			}
			if (i_request is WonSingleplayerReq)
			{
				return won(i_user, (WonSingleplayerReq)i_request);
			}
			// Every request type not listed above is refused offline.
			throw new RuleException("UnsupportedRequest", i_request.GetType().Name + " is not answered offline.");
		}

		public static void Apply(UserDO i_user, BaseResponse i_response)
		{
			if (i_response is CharPickRes)
			{
				i_user.m_profile.m_character = ((CharPickRes)i_response).chr;
			}
			else if (i_response is SetActiveDeckRes)
			{
				i_user.m_activeDeck = ((SetActiveDeckRes)i_response).activeDeck;
			}
			else if (i_response is CardCraftRes)
			{
				CardCraftRes l_craft = (CardCraftRes)i_response;
				i_user.m_crafting[l_craft.type] = l_craft.floor;
				i_user.m_resources = l_craft.resources;
			}
			else if (i_response is CompleteCardRes)
			{
				CompleteCardRes l_complete = (CompleteCardRes)i_response;
				// floorOf may return a fresh idle floor; it is stored into m_crafting below.
				CraftingFloorDO l_floor = floorOf(i_user, l_complete.type);
				l_floor.m_craftTargetLevel = 0;
				l_floor.m_startTime = 0;
				// The unlocked level never drops, even when a lower level card is completed.
				l_floor.m_levelUnlocked = Math.Max(l_floor.m_levelUnlocked, l_complete.craftedCard.m_level);
				i_user.m_crafting[l_complete.type] = l_floor;
				i_user.m_cards = l_complete.cards;
				i_user.m_profile.m_gameRecord.m_enchanted++;
			}
			else if (i_response is DisenchantCardRes)
			{
				i_user.m_cards = ((DisenchantCardRes)i_response).cards;
				i_user.m_resources = ((DisenchantCardRes)i_response).resources;
				i_user.m_profile.m_gameRecord.m_disenchanted++;
			}
			else if (i_response is FinishWtSaltRes)
			{
				FinishWtSaltRes l_finish = (FinishWtSaltRes)i_response;
				i_user.m_crafting[l_finish.type] = l_finish.floor;
				i_user.m_resources = l_finish.resources;
			}
			else if (i_response is WonSingleplayerRes)
			{
				i_user.m_cards = ((WonSingleplayerRes)i_response).cards;
				i_user.m_resources = ((WonSingleplayerRes)i_response).resources;
				i_user.m_profile.m_xp += RewardCoef(i_user) * 2;
			}
		}

		/// <summary>
		/// The reward multiplier of Singleplayer/MultiplayerManager: a third of the active deck's
		/// mean level, at least 1.
		/// </summary>
		public static int RewardCoef(UserDO i_user)
		{
			int l_sum = 0;
			foreach (CardDO l_card in i_user.m_cards)
			{
				if (i_user.m_activeDeck.Contains(l_card.m_id))
				{
					l_sum += l_card.m_level;
				}
			}
			// Sum of active-deck levels, divided by 3 and rounded, then integer-divided by 3:
			// 5+6+7=18 gives 6, then 2; any sum below 17 gives 1.
			return Math.Max((int)Math.Round(l_sum / 3f) / 3, 1);
		}

		public static ResourceDO AddResources(ResourceDO i_resources, string i_type, long i_amount)
		{
			ResourceDO l_copy = new ResourceDO();
			// Always a new map, so the caller's ResourceDO stays untouched, also when this throws.
			l_copy.m_resourceMap = new Dictionary<string, long>(i_resources.m_resourceMap);
			// A null type or zero amount returns an unchanged copy.
			if (i_type != null && i_amount != 0)
			{
				long l_had;
				l_copy.m_resourceMap.TryGetValue(i_type, out l_had);
				// A missing key counts as 0; a debit below zero is refused, e.g. 30 SALT minus 50
				// throws.
				if (l_had + i_amount < 0)
				{
					throw new RuleException("InsufficientResources", "Not enough " + i_type + ".");
				}
				l_copy.m_resourceMap[i_type] = l_had + i_amount;
			}
			return l_copy;
		}

		public static List<CardDO> WithCard(UserDO i_user, CardDO i_card)
		{
			List<CardDO> l_cards = new List<CardDO>(i_user.m_cards);
			if (i_card != null)
			{
				l_cards.Add(i_card);
			}
			return l_cards;
		}

		private static BaseResponse done(BaseResponse i_response)
		{
			i_response.success = true;
			return i_response;
		}

		private static BaseResponse setActiveDeck(UserDO i_user, SetActiveDeckReq i_req)
		{
			if (i_req.cardsPicked == null)
			{
				throw new RuleException("InvalidDeck", "No cards picked.");
			}
			foreach (string l_id in i_req.cardsPicked)
			{
				if (cardOf(i_user, l_id) == null)
				{
					throw new RuleException("InvalidDeck", "Card " + l_id + " is not owned.");
				}
			}
			SetActiveDeckRes l_res = new SetActiveDeckRes();
			l_res.activeDeck = new List<string>(i_req.cardsPicked);
			return done(l_res);
		}

		private static BaseResponse craft(UserDO i_user, List<CardData> i_cardData, CardCraftReq i_req)
		{
			CardData l_data = levelData(i_cardData, i_req.level);
			CraftingFloorDO l_floor = floorOf(i_user, i_req.type);
			// One craft per type at a time, and never above the unlocked level.
			if (l_floor.m_craftTargetLevel != 0 || i_req.level > l_floor.m_levelUnlocked)
			{
				throw new RuleException("InvalidCraft", "Cannot craft level " + i_req.level + " " + i_req.type + ".");
			}
			CardCraftRes l_res = new CardCraftRes();
			l_res.type = i_req.type;
			// SALT is debited first, then the type's own resource; either may throw.
			l_res.resources = AddResources(AddResources(i_user.m_resources, SALT, -l_data.costSalt), i_req.type, -l_data.costUQ);
			l_res.floor = new CraftingFloorDO();
			l_res.floor.m_levelUnlocked = l_floor.m_levelUnlocked;
			l_res.floor.m_craftTargetLevel = i_req.level;
			l_res.floor.m_startTime = i_req.startTime;
			return done(l_res);
		}

		private static BaseResponse complete(UserDO i_user, CompleteCardReq i_req)
		{
			// Completing needs a card and a craft running on that type.
			if (i_req.requestCard == null || floorOf(i_user, i_req.type).m_craftTargetLevel == 0)
			{
				throw new RuleException("InvalidCraft", "Nothing is crafting on " + i_req.type + ".");
			}
			CompleteCardRes l_res = new CompleteCardRes();
			l_res.type = i_req.type;
			l_res.craftedCard = i_req.requestCard;
			l_res.cards = WithCard(i_user, i_req.requestCard);
			return done(l_res);
		}

		private static BaseResponse disenchant(UserDO i_user, List<CardData> i_cardData, DisenchantCardReq i_req)
		{
			CardDO l_card = cardOf(i_user, i_req.cardId);
			// Cards in the active deck cannot be disenchanted.
			if (l_card == null || i_user.m_activeDeck.Contains(i_req.cardId))
			{
				throw new RuleException("InvalidCard", "Card " + i_req.cardId + " cannot be disenchanted.");
			}
			CardData l_data = levelData(i_cardData, l_card.m_level);
			DisenchantCardRes l_res = new DisenchantCardRes();
			l_res.type = l_card.m_type;
			l_res.cards = new List<CardDO>(i_user.m_cards);
			// CardDO has no Equals override, so only this exact instance is removed.
			l_res.cards.Remove(l_card);
			// Refund is half the level cost, at least 1: costSalt 25 gives 12.
			l_res.resources = AddResources(i_user.m_resources, SALT, Math.Max(1, l_data.costSalt / 2));
			// COMMON cards refund only SALT.
			if (!COMMON.Equals(l_card.m_type))
			{
				l_res.resources = AddResources(l_res.resources, l_card.m_type, Math.Max(1, l_data.costUQ / 2));
			}
			return done(l_res);
		}

		private static BaseResponse finish(UserDO i_user, List<CardData> i_cardData, FinishWtSaltReq i_req)
		{
			CraftingFloorDO l_floor = floorOf(i_user, i_req.type);
			if (l_floor.m_craftTargetLevel == 0)
			{
				throw new RuleException("InvalidCraft", "Nothing is crafting on " + i_req.type + ".");
			}
			FinishWtSaltRes l_res = new FinishWtSaltRes();
			l_res.type = i_req.type;
			l_res.saltAmt = i_req.saltAmt;
			l_res.resources = AddResources(i_user.m_resources, SALT, -i_req.saltAmt);
			l_res.floor = new CraftingFloorDO();
			l_res.floor.m_levelUnlocked = l_floor.m_levelUnlocked;
			l_res.floor.m_craftTargetLevel = l_floor.m_craftTargetLevel;
			// Start is moved back so the craft counts as done at finishTime: craftTime 60 and
			// finishTime 100000 give 39000, one second of margin.
			l_res.floor.m_startTime = i_req.finishTime - 1000L * (levelData(i_cardData, l_floor.m_craftTargetLevel).craftTime + 1);
			return done(l_res);
		}

		private static BaseResponse won(UserDO i_user, WonSingleplayerReq i_req)
		{
			WonSingleplayerRes l_res = new WonSingleplayerRes();
			l_res.cardReward = i_req.cardReward;
			l_res.saltAmount = i_req.saltAmount;
			l_res.saltReward = i_req.saltAmount;
			l_res.shardAmount = i_req.shardAmount;
			l_res.shardRewardType = i_req.shardRewardType;
			l_res.cards = WithCard(i_user, i_req.cardReward);
			l_res.resources = AddResources(AddResources(i_user.m_resources, SALT, i_req.saltAmount), i_req.shardRewardType, i_req.shardAmount);
			return done(l_res);
		}

		private static CardData levelData(List<CardData> i_cardData, int i_level)
		{
			foreach (CardData l_data in i_cardData)
			{
				if (l_data.level == i_level)
				{
					return l_data;
				}
			}
			// An unknown level throws rather than returning null.
			throw new RuleException("InvalidLevel", "No card data for level " + i_level + ".");
		}

		private static CardDO cardOf(UserDO i_user, string i_id)
		{
			foreach (CardDO l_card in i_user.m_cards)
			{
				if (l_card.m_id == i_id)
				{
					return l_card;
				}
			}
			return null;
		}

		private static CraftingFloorDO floorOf(UserDO i_user, string i_type)
		{
			CraftingFloorDO l_floor;
			if (i_type != null && i_user.m_crafting.TryGetValue(i_type, out l_floor) && l_floor != null)
			{
				return l_floor;
			}
			// A missing or null floor acts as idle with level 1 unlocked; it is not stored in
			// i_user here.
			l_floor = new CraftingFloorDO();
			l_floor.m_levelUnlocked = 1;
			return l_floor;
		}
	}
}
