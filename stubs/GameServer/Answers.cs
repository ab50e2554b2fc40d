// Stand-in for the game server's request handlers: one answer per request the client sends, computed from the request
// and the stored user (the offline-enabled ones through the client's Rules, then stored).
using System;
using System.Collections.Generic;
using System.Globalization;
using Requests;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.LocalBackend;

namespace GameServerStandIn
{
	public class Answers
	{
		private readonly GameServer m_server;
		private readonly GameServer.Client m_client;
		private readonly Users m_users;
		private readonly StaticSet m_static;
		private readonly UserDO m_user;

		public Answers(GameServer i_server, GameServer.Client i_client, Users i_users, StaticSet i_static)
		{
			m_server = i_server;
			m_client = i_client;
			m_users = i_users;
			m_static = i_static;
			m_user = i_users.Get(i_client.UserId);
		}

		public BaseResponse Answer(BaseRequest i_request)
		{
			BaseResponse l_res;
			if (i_request is SetNameReq)
			{
				l_res = setName(((SetNameReq)i_request).name);
			}
			else if (i_request is SyncUserReq)
			{
				l_res = sync();
			}
			else if (i_request is MultiplayerEndReq)
			{
				l_res = multiplayerEnd((MultiplayerEndReq)i_request);
			}
			else if (i_request is FacebookUpdateReq)
			{
				l_res = facebook((FacebookUpdateReq)i_request);
			}
			else if (i_request is GetFriendListReq)
			{
				GetFriendListRes l_friends = new GetFriendListRes();
				l_friends.friends = friends();
				l_res = l_friends;
			}
			else if (i_request is PurchaseSaltReq)
			{
				l_res = purchase(((PurchaseSaltReq)i_request).androidTransaction);
			}
			else if (i_request is ValidateReceiptReq)
			{
				l_res = validate(((ValidateReceiptReq)i_request).purchase);
			}
			else
			{
				l_res = Rules.Answer(m_user, m_static.Cards, i_request);
				Rules.Apply(m_user, l_res);
			}
			l_res.success = true;
			return l_res;
		}

		private BaseResponse setName(string i_name)
		{
			bool l_valid = i_name != null && i_name.Trim().Length > 0 && i_name.Length >= 3 && i_name.Length <= 13;
			foreach (UserDO l_other in m_users.All())
			{
				if (l_valid && l_other != m_user && l_other.m_profile.m_name != null
					&& string.Equals(l_other.m_profile.m_name.Trim(), i_name.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					l_valid = false;
				}
			}
			if (!l_valid)
			{
				throw new RuleException("InvalidName", "The name \"" + i_name + "\" is invalid or taken.");
			}
			m_user.m_profile.m_name = i_name;
			SetNameRes l_res = new SetNameRes();
			l_res.name = i_name;
			return l_res;
		}

		private BaseResponse sync()
		{
			SyncUserRes l_res = new SyncUserRes();
			if (m_client.MigrateTo != null)
			{
				m_client.UserId = m_client.MigrateTo;
				m_client.MigrateTo = null;
			}
			l_res.user = m_users.Get(m_client.UserId);
			return l_res;
		}

		private BaseResponse multiplayerEnd(MultiplayerEndReq i_req)
		{
			MultiplayerEndRes l_res = new MultiplayerEndRes();
			l_res.cardReward = i_req.cardReward;
			l_res.saltAmount = i_req.saltAmount;
			l_res.saltReward = i_req.saltAmount;
			l_res.shardAmount = i_req.shardAmount;
			l_res.shardRewardType = i_req.shardRewardType;
			m_user.m_cards = Rules.WithCard(m_user, i_req.cardReward);
			m_user.m_resources = Rules.AddResources(Rules.AddResources(m_user.m_resources, Rules.SALT, i_req.saltAmount), i_req.shardRewardType, i_req.shardAmount);
			m_user.m_profile.m_xp += Rules.RewardCoef(m_user) * 4;
			if (i_req.ranked)
			{
				SeasonDO l_season = moveSeason(i_req.win);
				SeasonManager.Season l_packet = new SeasonManager.Season();
				l_packet.battleCount = l_season.m_battleCount;
				l_packet.rank = l_season.m_rank;
				l_packet.score = l_season.m_score;
				m_server.Push(m_user.m_id, l_packet);
			}
			return l_res;
		}

		private SeasonDO moveSeason(bool i_win)
		{
			DateTime l_week = DateTime.Now.StartOfWeek(DayOfWeek.Monday);
			Dictionary<string, SeasonDO> l_map = m_user.m_ranking.m_seasonMap;
			SeasonDO l_season, l_last;
			if (!l_map.TryGetValue(seasonId(l_week), out l_season))
			{
				l_season = new SeasonDO();
				l_season.m_rank = l_map.TryGetValue(seasonId(l_week.AddDays(-7)), out l_last) ? Math.Min((int)Math.Floor(1 + 2 * Math.Sqrt(l_last.m_rank * 7)), 25) : 25;
				l_map[seasonId(l_week)] = l_season;
			}
			l_season.m_battleCount++;
			if (i_win && l_season.m_score < m_static.Ranks[l_season.m_rank - 1])
			{
				l_season.m_score++;
			}
			else if (i_win && l_season.m_rank > 1)
			{
				l_season.m_rank--;
				l_season.m_score = 0;
			}
			else if (!i_win && l_season.m_score > 0)
			{
				l_season.m_score--;
			}
			else if (!i_win && l_season.m_rank < 25)
			{
				l_season.m_rank++;
				l_season.m_score = m_static.Ranks[l_season.m_rank - 1];
			}
			return l_season;
		}

		private static string seasonId(DateTime i_startOfWeek)
		{
			DateTimeFormatInfo l_dfi = DateTimeFormatInfo.CurrentInfo;
			return l_dfi.Calendar.GetWeekOfYear(i_startOfWeek, l_dfi.CalendarWeekRule, l_dfi.FirstDayOfWeek) + "_" + l_dfi.Calendar.GetYear(i_startOfWeek);
		}

		private BaseResponse facebook(FacebookUpdateReq i_req)
		{
			FacebookUpdateRes l_res = new FacebookUpdateRes();
			l_res.fbId = i_req.fbId;
			UserDO l_owner = m_users.ByFbId(i_req.fbId);
			if (l_owner != null && l_owner != m_user && !i_req.force)
			{
				l_res.existingUser = summary(l_owner);
				l_res.friends = new List<UserSummary>();
				m_client.MigrateTo = l_owner.m_id;
				return l_res;
			}
			if (l_owner != null && l_owner != m_user)
			{
				l_owner.m_profile.m_fbid = null;
			}
			m_client.MigrateTo = null;
			m_user.m_profile.m_fbid = i_req.fbId;
			m_users.SetFriendFbIds(m_user.m_id, i_req.friends);
			m_server.TellFriends(m_user, 1);
			l_res.friends = friends();
			return l_res;
		}

		private List<UserSummary> friends()
		{
			List<UserSummary> l_friends = new List<UserSummary>();
			foreach (string l_fbId in m_users.FriendFbIds(m_user.m_id))
			{
				UserDO l_friend = m_users.ByFbId(l_fbId);
				if (l_friend != null && l_friend != m_user)
				{
					l_friends.Add(summary(l_friend));
				}
			}
			return l_friends;
		}

		private UserSummary summary(UserDO i_user)
		{
			UserSummary l_summary = new UserSummary();
			l_summary.userId = i_user.m_id;
			l_summary.fbId = i_user.m_profile.m_fbid;
			l_summary.name = i_user.m_profile.m_name;
			l_summary.xp = i_user.m_profile.m_xp;
			l_summary.isOnline = m_server.Online(i_user.m_id);
			return l_summary;
		}

		private long paidSalt(GooglePurchase i_purchase, bool i_onlyOnce)
		{
			long l_salt;
			if (i_purchase == null || i_purchase.purchaseState != GooglePurchase.GooglePurchaseState.purchased || string.IsNullOrEmpty(i_purchase.orderId)
				|| i_purchase.productId == null || !long.TryParse(i_purchase.productId.Substring(i_purchase.productId.LastIndexOf('_') + 1), out l_salt)
				|| (i_onlyOnce && !m_users.UseOrder(i_purchase.orderId)))
			{
				throw new RuleException("InvalidReceipt", "No paid purchase stands behind this receipt.");
			}
			if (!i_onlyOnce && !m_users.UseOrder(i_purchase.orderId))
			{
				return 0;
			}
			m_user.m_resources = Rules.AddResources(m_user.m_resources, Rules.SALT, l_salt);
			return l_salt;
		}

		private BaseResponse purchase(GooglePurchase i_purchase)
		{
			PurchaseSaltRes l_res = new PurchaseSaltRes();
			l_res.saltAmount = paidSalt(i_purchase, true);
			l_res.skuId = i_purchase.productId;
			l_res.trxId = i_purchase.orderId;
			l_res.cards = m_user.m_cards;
			l_res.resources = m_user.m_resources;
			return l_res;
		}

		private BaseResponse validate(GooglePurchase i_purchase)
		{
			UserDO l_credit = new UserDO();
			l_credit.m_id = m_user.m_id;
			l_credit.m_money = paidSalt(i_purchase, false);
			ValidateReceiptRes l_res = new ValidateReceiptRes();
			l_res.transaction = i_purchase;
			l_res.response = new Response();
			Dictionary<string, object> l_status = new Dictionary<string, object>();
			l_status[PaymentRequest.CODE] = 0L;
			l_status[PaymentRequest.VALID] = PaymentRequest.VALID_TRUE;
			l_status[PaymentRequest.USER] = l_credit;
			l_status[PaymentRequest.RETURNVALUE] = "ok";
			l_res.response.status = l_status;
			return l_res;
		}
	}
}
