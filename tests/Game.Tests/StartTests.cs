using System;
using System.Linq;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;
using Xunit;
using static Play;

// A new player's start and a solo battle played through GameHost as a player types them, against the server stand-in on loopback.
public class StartTests : IDisposable {

	readonly GameServer m_server;

	public StartTests() {
		m_server = Play.Serve("start");
	}

	public void Dispose() {
		Engine.Reset();
		m_server.Stop();
	}

	// A new player registers, is refused a too short name, picks a hero and lands in that hero's tower.
	[Fact]
	public void NewPlayerReachesTheTowerHome() {
		StartToHome("Witch", LoadSceneManager.WITCH);
		Assert.Equal(UserManager.WITCH, UserManager.Instance().GetCharacter());
	}

	static Dice[] AllDice() {
		return Engine.Objects.Select(l => l.GetComponent<Dice>()).Where(l => l != null).OrderBy(l => l.name).ToArray();
	}

	static bool Settled(params Battle.STATE[] i_states) {
		return i_states.Contains(Battle.instance.state) && AllDice().All(l => !l.isRolling());
	}

	static int Matches(Card i_card) {
		return AllDice().Count(d => i_card.slots.Any(s => s.gameObject.activeSelf && s.GetDice().Contains(d.getColor())));
	}

	// Holds every die whose colour the attacking card's slots ask for, releases the others.
	static void Hold(Card i_card) {
		foreach (Dice l_dice in AllDice()) {
			bool l_wanted = i_card.slots.Any(s => s.gameObject.activeSelf && s.GetDice().Contains(l_dice.getColor()));
			if (l_wanted != l_dice.isFrozen()) {
				GameHost.Do("tap " + l_dice.name);
			}
		}
	}

	// A solo battle from the home: pick cards, flick the dice twice, hold dice, the AI's turns, game over,
	// rewards on a win, back home.
	[Fact]
	public void SoloBattleIsPlayedToItsEnd() {
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		StartToHome("Knight", LoadSceneManager.KNIGHT);
		GameHost.Do("tap Battle");
		GameHost.Do("click " + Text("battle_select_solo_btn"));
		Assert.True(Until(() => Battle.instance != null && Settled(Battle.STATE.HOME_SELECTCARD), 15f));
		Pass(1.5f);
		int l_turns = 0;
		while (Battle.instance.state != Battle.STATE.GAME_OVER) {
			Card[] l_home = Battle.instance.getHomeCards();
			Card[] l_away = Battle.instance.getVisitorCards();
			Card l_attacker = l_home.Where(l => l.getHp() > 0).OrderByDescending(Matches).First();
			Card l_target = l_away.Where(l => l.getHp() > 0).OrderBy(l => l.getHp()).First();
			GameHost.Do("drag home" + (Array.IndexOf(l_home, l_attacker) + 1) + " away" + (Array.IndexOf(l_away, l_target) + 1));
			Pass(1.2f);
			Hold(l_attacker);
			GameHost.Do("drag dice2 360,100");
			Assert.True(Until(() => Settled(Battle.STATE.HOME_LASTROLL, Battle.STATE.HOME_ATTACK), 5f, true), GameHost.Do("screen"));
			Hold(l_attacker);
			if (GameObject.Find("IndicatorButton") != null) {
				GameHost.Do("tap IndicatorButton");
			} else {
				GameHost.Do("drag dice2 360,100");
			}
			Assert.True(Until(() => Settled(Battle.STATE.HOME_SELECTCARD, Battle.STATE.GAME_OVER), 60f, true));
			Assert.True(++l_turns < 40);
		}
		bool l_won = Battle.instance.getVisitorCards().All(l => l.getHp() <= 0);
		Shows(Text(l_won ? "battle_win_btn" : "battle_loose_btn"), 5f);
		GameHost.Do("click " + Text(l_won ? "battle_win_btn" : "battle_loose_btn"));
		Assert.True(Until(() => Engine.SceneIndex == LoadSceneManager.KNIGHT, 10f));
		if (l_won) {
			Shows(Text("rewards_title"));
		}
	}
}
