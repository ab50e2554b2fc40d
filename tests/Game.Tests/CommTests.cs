using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using GameServerStandIn;
using JsonFx;
using Requests;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.LocalBackend;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;
using Xunit;

// The communication layer: requests through the server stand-in, the request policies offline, the shared offline
// rules, and the routing of answers and pushed packets.
public class CommTests {
	/// <summary>
	/// Runs once before any test. It points the game server and analytics host at loopback, and a
	/// value already set in the environment is kept.
	/// </summary>
	[ModuleInitializer]
	internal static void PointAtLoopback() {
		foreach (string l_key in new[] { "GAMESERVER", "ANALYTICS_HOST" }) {
			if (Environment.GetEnvironmentVariable(l_key) == null) {
				Environment.SetEnvironmentVariable(l_key, "127.0.0.1");
			}
		}
	}

	static void Fresh() {
		// Each call points prefs at a new temp file, so no stored user id or command queue written
		// by an earlier test or run is read.
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "comm-" + Guid.NewGuid().ToString("N") + ".json"));
		Engine.Reset();
	}

	/// <summary>
	/// Steps 0.02 s frames with 10 ms sleeps for at most 8 s of wall time. The final assert fails
	/// the test on timeout instead of letting it hang.
	/// </summary>
	static void RunUntil(Func<bool> i_done) {
		Stopwatch l_watch = Stopwatch.StartNew();
		while (!i_done() && l_watch.ElapsedMilliseconds < 8000) {
			Engine.Frame(0.02f);
			Thread.Sleep(10);
		}
		Assert.True(i_done());
	}

	static UserDO User() {
		UserDO l_user = new UserDO { m_id = "u-" + Guid.NewGuid().ToString("N") };
		foreach (string l_id in new[] { "a", "b", "c", "d" }) {
			l_user.m_cards.Add(new CardDO { m_id = l_id, m_type = "FABLE", m_level = 1 });
		}
		l_user.m_activeDeck.AddRange(new[] { "a", "b", "c" });
		l_user.m_resources.m_resourceMap = new Dictionary<string, long> { { "SALT", 100 }, { "FABLE", 10 }, { "GREEK", 0 } };
		l_user.m_crafting["FABLE"] = new CraftingFloorDO { m_levelUnlocked = 1 };
		return l_user;
	}

	[Fact]
	public void RequestsAreAnsweredThroughTheServerStandIn() {
		Fresh();
		GameServer l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
		try {
			RunUntil(() => Server.Instance().IsConnected());
			UserDO l_user = Context.Instance().Get<UserDO>(Context.USERDATA);
			Assert.Equal(Context.Instance().Get(Context.USERID), l_user.m_id);
			Assert.Equal(4, l_user.m_cards.Count);
			Assert.Equal(3, l_user.m_activeDeck.Count);
			Assert.NotNull(Context.Instance().Get(Context.CARDDATA, typeof(List<CardData>)));

			string l_name = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
			SetNameRes l_named = null;
			Server.Instance().Request(new SetNameReq { name = l_name }, r => l_named = (SetNameRes)r, null);
			RunUntil(() => l_named != null);
			Assert.Equal(l_name, l_named.name);

			// A new prefs file while the server keeps running gives a second user, and the name
			// the first user took is then refused.
			Fresh();
			RemoteException l_refused = null;
			RunUntil(() => Server.Instance().IsConnected());
			Assert.NotEqual(l_user.m_id, Context.Instance().Get(Context.USERID));
			Server.Instance().Request(new SetNameReq { name = l_name }, null, e => l_refused = e);
			RunUntil(() => l_refused != null);
			Assert.Equal("InvalidName", l_refused.rootCause);
		} finally {
			Engine.Reset();
			l_server.Stop();
		}
	}

	[Fact]
	public void PoliciesHoldOfflineAndTheQueuedCopyReachesTheServerLater() {
		Fresh();
		UserDO l_user = User();
		Context.Instance().Set(Context.USERID, l_user.m_id, true);
		Context.Instance().Set(Context.USERDATA, l_user, true);
		Context.Instance().Set(Context.CARDDATA, StaticSet.Load().Cards, true);
		// No server was started here, so every request below takes the offline path.
		Assert.False(Server.Instance().IsConnected());

		RemoteException l_offline = null;
		// The assert follows with no frame run, so the offline error callback must fire before
		// Request returns.
		Server.Instance().Request(new SetNameReq { name = "Nobody" }, null, e => l_offline = e);
		Assert.Equal("NotConnectedException", l_offline.type);

		CharPickRes l_picked = null;
		// charPick is answered locally at once while offline.
		Server.Instance().Request(new CharPickReq { chr = UserManager.WITCH }, r => l_picked = (CharPickRes)r, null);
		Assert.Equal(UserManager.WITCH, l_picked.chr);

		// getFriendList gets neither callback offline and must not be queued.
		bool l_skipped = true;
		Server.Instance().Request(new GetFriendListReq(), r => l_skipped = false, e => l_skipped = false);
		// Quitting is what writes the pending queue to the "commandQueue" pref.
		Engine.Broadcast("OnApplicationQuit");
		Assert.True(l_skipped);
		Assert.Contains("charPick", PlayerPrefs.GetString("commandQueue"));
		Assert.DoesNotContain("getFriendList", PlayerPrefs.GetString("commandQueue"));

		// No Fresh here, so the same prefs file and its queued charPick carry over. The sync then
		// shows the character set while offline.
		Engine.Reset();
		GameServer l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
		try {
			SyncUserRes l_synced = null;
			RunUntil(() => Server.Instance().IsConnected());
			Server.Instance().Request(new SyncUserReq(), r => l_synced = (SyncUserRes)r, null);
			RunUntil(() => l_synced != null);
			Assert.Equal(l_user.m_id, l_synced.user.m_id);
			Assert.Equal(UserManager.WITCH, l_synced.user.m_profile.m_character);
		} finally {
			Engine.Reset();
			l_server.Stop();
		}
	}

	[Fact]
	public void TheOfflineRulesAnswerWithoutTouchingTheUser() {
		UserDO l_user = User();
		List<CardData> l_data = StaticSet.Load().Cards;
		CardData l_level1 = l_data.Find(l => l.level == 1);

		// Answer works on copies: the reply shows 100 - costSalt while the user keeps 100 SALT.
		CardCraftRes l_craft = (CardCraftRes)Rules.Answer(l_user, l_data, new CardCraftReq { type = "FABLE", level = 1, startTime = 5000 });
		Assert.Equal(100 - l_level1.costSalt, l_craft.resources.m_resourceMap["SALT"]);
		Assert.Equal(1, l_craft.floor.m_craftTargetLevel);
		Assert.Equal(100, l_user.m_resources.m_resourceMap["SALT"]);

		DisenchantCardRes l_dis = (DisenchantCardRes)Rules.Answer(l_user, l_data, new DisenchantCardReq { cardId = "d" });
		Assert.Equal(3, l_dis.cards.Count);
		Assert.True(l_dis.resources.m_resourceMap["SALT"] > 100 && l_dis.resources.m_resourceMap["FABLE"] > 10);
		Assert.Equal(4, l_user.m_cards.Count);
		// "a" is in the active deck, so disenchanting it is refused. "x" is not owned.
		Assert.Throws<RuleException>(() => Rules.Answer(l_user, l_data, new DisenchantCardReq { cardId = "a" }));
		Assert.Throws<RuleException>(() => Rules.Answer(l_user, l_data, new SetActiveDeckReq { cardsPicked = new List<string> { "a", "x" } }));

		// Only the craft is applied, so the disenchant of "d" never reached the user.
		Rules.Apply(l_user, l_craft);
		FinishWtSaltRes l_finish = (FinishWtSaltRes)Rules.Answer(l_user, l_data, new FinishWtSaltReq { type = "FABLE", finishTime = 9000, saltAmt = 5 });
		// The reply moves the floor start more than craftTime seconds before 9000, so the craft
		// counts as done. SALT is 100 - costSalt - 5.
		Assert.True(9000 - l_finish.floor.m_startTime > l_level1.craftTime * 1000L);
		Assert.Equal(100 - l_level1.costSalt - 5, l_finish.resources.m_resourceMap["SALT"]);
		CompleteCardRes l_done = (CompleteCardRes)Rules.Answer(l_user, l_data, new CompleteCardReq { type = "FABLE", requestCard = new CardDO { m_id = "e", m_level = 1 } });
		Assert.Equal("e", l_done.craftedCard.m_id);
		// The user still holds 4 cards, so adding "e" gives 5.
		Assert.Equal(5, l_done.cards.Count);

		WonSingleplayerRes l_won = (WonSingleplayerRes)Rules.Answer(l_user, l_data, new WonSingleplayerReq { saltAmount = 3, shardAmount = 1, shardRewardType = "FABLE" });
		// FABLE is still 10 because the disenchant was not applied, so winning 1 shard gives 11.
		Assert.Equal(l_user.m_resources.m_resourceMap["SALT"] + 3, l_won.resources.m_resourceMap["SALT"]);
		Assert.Equal(11, l_won.resources.m_resourceMap["FABLE"]);
	}

	[Fact]
	public void RoomFollowsJoinVarActionAndLeaveMessages() {
		Fresh();
		Room l_room = new Room("r1");
		List<string> l_seen = new List<string>();
		l_room.AddJoinListener(u => l_seen.Add("join " + u));
		l_room.AddUserVarListener((u, k, v) => l_seen.Add(u + " " + k + "=" + v));
		l_room.AddRoomVarListener((k, v) => l_seen.Add(k + "=" + v));
		l_room.AddActionListener((u, t, m) => l_seen.Add(u + " " + t + " " + m));
		l_room.AddLeaveListener(u => l_seen.Add("leave " + u));

		l_room.OnMessage(new RoomMessage { id = "r1", mt = RoomMessage.JOIN, userId = "p2", uv = new Dictionary<string, string> { { "nm", "Ann" } } });
		l_room.OnMessage(new RoomMessage { id = "r1", mt = RoomMessage.SETUSERVAR, userId = "p2", uvk = "st", uvv = "2" });
		l_room.OnMessage(new RoomMessage { id = "r1", mt = RoomMessage.SETROOMVAR, userId = "p2", rvk = "ft", rvv = "p2" });
		// A type outside the named constants reaches the action listeners with that type.
		l_room.OnMessage(new RoomMessage { id = "r1", mt = 1000, userId = "p2", mv = "smile" });
		Assert.Equal("Ann", l_room.GetUserVar("p2", "nm"));
		Assert.Equal("2", l_room.GetUserVar("p2", "st"));
		Assert.Equal("p2", l_room.GetRoomVar("ft"));

		l_room.OnMessage(new RoomMessage { id = "r1", mt = RoomMessage.LEAVE, userId = "p2" });
		Assert.Empty(l_room.GetUsers());
		Assert.Equal(new[] { "join p2", "p2 st=2", "ft=p2", "p2 1000 smile", "leave p2" }, l_seen);
	}

	[Fact]
	public void PushedPacketsAndAnswersReachTheirListeners() {
		Fresh();
		BasePacket l_pushed = null;
		PacketManager.Instance().RegisterPacketListener("season", p => l_pushed = p);
		PacketRouter l_router = new PacketRouter();
		// A ticket with no request is routed as a pushed packet to the listener registered for its
		// header.
		l_router.route(new ComTicket(null, null, null) { Response = new Packet(new SeasonManager.Season { rank = 3, score = 1 }) });
		Assert.Equal(3, ((SeasonManager.Season)l_pushed).rank);

		BaseResponse l_answer = null;
		RemoteException l_error = null;
		Packet l_request = new Packet(new SetNameReq { name = "Ann" });
		// The header is taken from the request type.
		Assert.Equal("setName", l_request.h);
		l_router.route(new ComTicket(l_request, r => l_answer = r, e => l_error = e) {
			Response = new Packet { t = Packet.REQUEST_RESPONSE, h = "setName", d = JsonWriter.Serialize(new SetNameRes { name = "Ann", success = true }) }
		});
		Assert.Equal("Ann", ((SetNameRes)l_answer).name);
		// An ERROR packet goes only to the error callback.
		l_router.route(new ComTicket(l_request, r => l_answer = null, e => l_error = e) {
			Response = new Packet { t = Packet.ERROR, h = "setName", d = JsonWriter.Serialize(new RemoteException("InvalidName", "taken", "InvalidName")) }
		});
		Assert.Equal("InvalidName", l_error.rootCause);
	}
}
