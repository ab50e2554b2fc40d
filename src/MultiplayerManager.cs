/*
 * Handles friend challenges and friendly or ranked matchmaking over the packet channel, then
 * settles battle rewards with the server. The constructor subscribes to the challenge, friendly
 * and ranked packets in PacketManager. A match packet stores the room id in Battle, clears the
 * queue and loads the battle scene. battleEnd sends the result and applies any rewards in the
 * response. Update runs two timers: one expires a pending outgoing challenge after 60 s, and the
 * other animates the queue popup and gives up after 40 s without a match.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.Tools;
using UnityEngine;

public class MultiplayerManager : ManagerBase<MultiplayerManager> {
	/// <summary>
	/// These multipliers scale the level-based coefficient computed in endMultiplayer and
	/// OnMultiplayerEndResponse.
	/// </summary>
	private static readonly int MULTIPLAYER_REWARD_SHARD_COEF = 2;
	private static readonly int MULTIPLAYER_REWARD_SALT_COEF = 5;
	private static readonly int MULTIPLAYER_REWARD_XP_COEF = 4;

	private static readonly long CHALLENGE_TIMEOUT = 60 * 1000L;
	private static readonly long MATCHMAKING_TIMEOUT = 40 * 1000L;

	/// <summary>
	/// The friend last challenged; while it is non-null no new challenge can be sent, until Update
	/// clears it at CHALLENGE_TIMEOUT.
	/// </summary>
	private UserSummary m_activeChallenge;
	/// <summary>
	/// Room id of the current battle; while it is non-null, isInBattle is true and incoming
	/// challenges are ignored.
	/// </summary>
	private string m_battleId;
	private bool m_waitingMatch;
	private Action<Dictionary<string, string>> m_onRoomVarUpdate;
	private Action<string, Dictionary<string, string>> m_onUserVarUpdate;
	private Action<string> m_onMessage;

	Stopwatch m_watch = new Stopwatch();
	Stopwatch m_matchmaking = new Stopwatch();

	private string[] messages;
	private string message = string.Empty;

	/// <summary>
	/// Remainder of seconds % 5 from the previous frame, so a new hint is picked once when the
	/// count reaches a multiple of 5, not on every frame of that second.
	/// </summary>
	private int lastSecondMod;

	/// <summary>
	/// The Packet attribute binds each class to its handle; PacketManager reads it to pick the type
	/// to deserialize into.
	/// </summary>
	[Packet("challenge")]
	public class Challenge : BasePacket {
		public string challengeUser;
	}
	
	[Packet("friendly")]
	public class Friendly : BasePacket {
		public string roomId;
	}
	
	[Packet("ranked")]
	public class Ranked : BasePacket {
		public string roomId;
	}

	/// <summary>
	/// Listeners are registered on construction, so the manager must exist before these packets
	/// arrive; InitSequence.Start creates it.
	/// </summary>
	private MultiplayerManager() {
		PacketManager.Instance().RegisterPacketListener("challenge", OnChallengePacketReceived);
		PacketManager.Instance().RegisterPacketListener("friendly", OnFriendlyMatched);
		PacketManager.Instance().RegisterPacketListener("ranked", OnRankedMatched);
	}

	void Start() {
		loadMessages();
	}

	void loadMessages() {
		messages = new string[6];
		messages[0] = LocalizationMan.Instance().GetValue("mp_search_hints1");
		messages[1] = LocalizationMan.Instance().GetValue("mp_search_hints2");
		messages[2] = LocalizationMan.Instance().GetValue("mp_search_hints3");
		messages[3] = LocalizationMan.Instance().GetValue("mp_search_hints4");
		messages[4] = LocalizationMan.Instance().GetValue("mp_search_hints5");
		messages[5] = LocalizationMan.Instance().GetValue("mp_search_hints6");
	}
	
	/// <summary>
	/// A challenge is sent only to a friend known to SocialManager, and only when none is pending.
	/// The pending popup shows the seconds left with integer division, e.g. 60000 - 23500 ms
	/// elapsed gives 36.
	/// </summary>
	public void challenge(string i_userId) {
		if (m_activeChallenge == null) {
			UserSummary l_user = SocialManager.Instance().GetFriend(i_userId);
			if (l_user != null) {
				Challenge l_pkt = new Challenge();
				l_pkt.challengeUser = i_userId;
				m_activeChallenge = l_user;
				Server.Instance().SendPacket(l_pkt);
				m_watch.Start();
				Analytics.sendEvent("multiplayer.challenge", null);
			} else {
				PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("mp_error_title"), null, LocalizationMan.Instance().GetValue("mp_error_desc"), null);
			}
		} else {
			PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("mp_challenge_pending_title"), null, LocalizationMan.Instance().GetValue("mp_challenge_pending_desc", (CHALLENGE_TIMEOUT - m_watch.ElapsedMilliseconds) / 1000L + ""), null);
		}
	}

	public UserSummary GetActiveChallenge() {
		return m_activeChallenge;
	}

	/// <summary>
	/// m_waitingMatch keeps repeated calls from sending more than one request; Update starts the
	/// matchmaking timer on the next frame.
	/// </summary>
	public void RequestFriendlyMatch() {
		if (!m_waitingMatch) {
			loadMessages();
			Server.Instance().SendPacket(new Friendly());
			m_waitingMatch = true;
			Analytics.sendEvent("multiplayer.friendlyRequest", null);
		}
	}

	public void RequestRankedMatch() {
		if (!m_waitingMatch) {
			loadMessages();
			Server.Instance().SendPacket(new Ranked());
			m_waitingMatch = true;
			Analytics.sendEvent("multiplayer.rankedRequest", null);
		}
	}

	public void battleEnd(bool isVictory, bool isRanked) {
		// Cleared first so incoming challenges are accepted again.
		m_battleId = null;
		endMultiplayer(isVictory, isRanked);
		var _data = new System.Collections.Generic.Dictionary<string, object>();
		_data.Add("ranked", isRanked);
		_data.Add("win", isVictory);
		Analytics.sendEvent("multiplayer.endBattle", _data);
	}
	
	public void OnFriendlyMatched(BasePacket i_pkt) {
		Friendly l_req = (Friendly)i_pkt;
		m_battleId = l_req.roomId;
		Battle.type = Battle.TYPE.FRIENDLY;
		Battle.ROOMID = m_battleId;
		clearMatchmaking();
		LoadSceneManager.Instance().loadScene(LoadSceneManager.BATTLE);
		Analytics.sendEvent("multiplayer.friendlyMatched", null);
	}
	
	public void OnRankedMatched(BasePacket i_pkt) {
		Ranked l_req = (Ranked)i_pkt;
		m_battleId = l_req.roomId;
		Battle.type = Battle.TYPE.RANKED;
		Battle.ROOMID = m_battleId;
		clearMatchmaking();
		LoadSceneManager.Instance().loadScene(LoadSceneManager.BATTLE);
		Analytics.sendEvent("multiplayer.rankedMatched", null);
	}
	
	private void endMultiplayer(bool i_victory, bool i_ranked) {
		CardDO l_cardReward = CraftManager.Instance().CraftRandomWinReward();
		Requests.MultiplayerEndReq l_req = new Requests.MultiplayerEndReq();
		l_req.win = i_victory;
		l_req.ranked = i_ranked;
		if (i_victory) {
			l_req.cardReward = l_cardReward;
			// The coefficient is the active level divided by 3 with integer division, but at least
			// 1. Level 7 gives 2, so 10 salt and 4 shards; levels 0 to 5 all give 1.
			int l_rwdCoef = Mathf.Max(DeckManager.Instance().GetActiveLevel() / 3, 1);
			l_req.saltAmount = l_rwdCoef * MULTIPLAYER_REWARD_SALT_COEF;
			l_req.shardAmount = l_rwdCoef * MULTIPLAYER_REWARD_SHARD_COEF;
			l_req.shardRewardType = CraftManager.Instance().GetRandomAvailableCardType();
		}
		// Server errors go to OnException, whose warning popup offers a sync.
		Server.Instance().Request(l_req, OnMultiplayerEndResponse, OnException);
	}

	public void OnMultiplayerEndResponse(BaseResponse i_response) {
		Requests.MultiplayerEndRes l_res = (Requests.MultiplayerEndRes)i_response;
		if (l_res.success) {
			// XP uses the same coefficient, recomputed when the response arrives, e.g. 2 gives 8
			// XP; it is granted on any successful response, losses included.
			int l_rwdCoef = Mathf.Max(DeckManager.Instance().GetActiveLevel() / 3, 1);
			UserManager.Instance().AddXp(l_rwdCoef * MULTIPLAYER_REWARD_XP_COEF);
			if (l_res.cardReward != null) {
				DeckManager.Instance().AddCard(l_res.cardReward);
			}
			if (l_res.saltAmount > 0) {
				ResourceManager.Instance().ChangeResource("SALT", l_res.saltAmount);
			}
			if (l_res.shardAmount > 0) {
				ResourceManager.Instance().ChangeResource(l_res.shardRewardType, l_res.shardAmount);
			}
			// The rewards view only appears when something besides XP was granted.
			if (l_res.cardReward != null || l_res.saltAmount > 0 || l_res.shardAmount > 0) {
				RewardsView.Instance.Show(l_res.shardRewardType, (int)l_res.shardAmount, (int)l_res.saltAmount, l_res.cardReward);
			}
		}
	}

	bool isInBattle() {
		return (m_battleId != null);
	}

	void OnChallengePacketReceived(BasePacket i_packet) {
		if (!isInBattle()) {
			Challenge challengePacket = (Challenge)i_packet;
			UserSummary l_user = SocialManager.Instance().GetFriend(challengePacket.challengeUser);
			// Accepting a received challenge calls challenge back toward the sender. A challenge
			// from someone not in the friend list gets no popup but is still sent to analytics.
			if (l_user != null) PopupPanel.Instance.showYesNoPanel(LocalizationMan.Instance().GetValue("mp_duel_title"), () => {
				challenge(challengePacket.challengeUser);
			}, null,LocalizationMan.Instance().GetValue("mp_duel_desc", l_user.name), LocalizationMan.Instance().GetValue("mp_duel_yes_btn"), LocalizationMan.Instance().GetValue("mp_duel_no_btn")
			);
			Analytics.sendEvent("multiplayer.challengeReceived", null);
		}
	}

	void OnException(RemoteException i_exception) {
		PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("mp_battle_error_title"), SyncManager.Instance().RequestSync, LocalizationMan.Instance().GetValue("mp_battle_error_desc"), null);
		UnityEngine.Debug.LogError("There was an error processing your request: " + i_exception);
	}

	void Update() {
		if (m_watch.IsRunning && m_watch.ElapsedMilliseconds > CHALLENGE_TIMEOUT) {
			m_activeChallenge = null;
			m_watch.Stop();
			m_watch.Reset();
		}
		if (m_waitingMatch) {
			if (m_matchmaking.IsRunning) {
				long l_miliTaken = m_matchmaking.ElapsedMilliseconds;
				if (l_miliTaken > MATCHMAKING_TIMEOUT) {
					clearMatchmaking();
					PopupPanel.Instance.showWarningPanel(LocalizationMan.Instance().GetValue("mp_no_opponent_title"), null, LocalizationMan.Instance().GetValue("mp_no_opponent_desc"), LocalizationMan.Instance().GetValue("mp_no_opponent_btn"));
				} else {
					// The dots cycle with the seconds: 0 to 3 dots for seconds 0 to 3, then none
					// again at 4, e.g. 9 s gives 1 dot.
					int l_secondsTaken = (int)(l_miliTaken / 1000L);
					int l_timeCont = l_secondsTaken % 4;
					string timeConts = string.Empty;
					for (int i=0; i<l_timeCont; i++) {
						timeConts += ".";
					}
					// A new random hint is picked only when the seconds reach a multiple of 5
					// after a different remainder, e.g. going from 4 s to 5 s.
					if (l_secondsTaken % 5 == 0 && lastSecondMod != l_secondsTaken % 5) {
						message = messages[UnityEngine.Random.Range(0, messages.Length)];
					}
					lastSecondMod = l_secondsTaken % 5;
					PopupPanel.Instance.showBattleQueuePanel(LocalizationMan.Instance().GetValue("mp_to_battle_title"),
                                             LocalizationMan.Instance().GetValue("mp_to_battle_desc", new List<string>() {
									timeConts,
									message
					}));
				}
			} else {
				m_matchmaking.Start();
			}
		}
	}

    /// <summary>
    /// Resets the queue state and closes the open popup; both a match and a timeout go through
    /// here.
    /// </summary>
    void clearMatchmaking(){
        message = string.Empty;
        m_waitingMatch = false;
        PopupPanel.Instance.closePopup();
        m_matchmaking.Stop();
        m_matchmaking.Reset();
    }
}
