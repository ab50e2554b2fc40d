using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using UnityEngine;
using Xunit;

// The panels as the player sees and clicks them through the host's `screen` and `click`.
public class PanelTests : IDisposable {

	public PanelTests() {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "panels-" + Guid.NewGuid().ToString("N") + ".json"));
		Engine.Reset();
	}

	public void Dispose() {
		Engine.Reset();
	}

	static string Line(string i_root) {
		return GameHost.Do("screen").Split('\n').FirstOrDefault(l => l.StartsWith(i_root + ": "));
	}

	static void Click(string i_caption) {
		Assert.StartsWith("clicked", GameHost.Do("click " + i_caption));
	}

	// One popup at a time, in the order asked; each button's callback runs on its click, and a popup
	// asked for by a callback waits behind those already waiting.
	[Fact]
	public void PopupsWaitTheirTurnAndRunTheirCallbacks() {
		List<string> l_log = new List<string>();
		PopupPanel l_popups = PopupPanel.Instance;
		l_popups.showWarningPanel("First", () => {
			l_log.Add("ok");
			l_popups.showWarningPanel("Fourth", null, "asked by the first", null);
		}, "one", "Fine");
		l_popups.showYesNoPanel("Second", () => l_log.Add("yes"), () => l_log.Add("no"), "two", "Sure", "Never");
		l_popups.showInputPanel("Third", l_name => l_log.Add("input " + l_name), "three", "Send");
		Assert.Equal("PopupPanel: First | one | [Fine]", Line("PopupPanel"));
		Click("Fine");
		Assert.Equal("PopupPanel: Second | two | [Sure] | [Never]", Line("PopupPanel"));
		Click("Never");
		Assert.Equal("PopupPanel: Third | three | <input Input: > | [Send]", Line("PopupPanel"));
		GameHost.Do("type Merlin");
		Assert.Equal("PopupPanel: Fourth | asked by the first | [OK]", Line("PopupPanel"));
		Click("OK");
		Assert.Null(Line("PopupPanel"));
		Assert.Equal(new[] { "ok", "no", "input Merlin" }, l_log);
	}

	// The matchmaking popup is updated in place while it waits, and closePopup lets the next one open.
	[Fact]
	public void BattleQueuePopupUpdatesInPlaceAndCloses() {
		PopupPanel.Instance.showBattleQueuePanel("Searching", "0 s");
		PopupPanel.Instance.showWarningPanel("Later", null, "waits", null);
		PopupPanel.Instance.showBattleQueuePanel("Searching", "1 s");
		Assert.Equal("PopupPanel: Searching | 1 s", Line("PopupPanel"));
		PopupPanel.Instance.closePopup();
		Assert.Equal("PopupPanel: Later | waits | [OK]", Line("PopupPanel"));
	}

	// A deck is exactly three cards: the active ones start picked, a fourth pick is refused and
	// confirming is possible only with three.
	[Fact]
	public void DeckTakesExactlyThreePicks() {
		UserDO l_user = new UserDO();
		for (int l_i = 1; l_i <= 4; l_i++) {
			l_user.m_cards.Add(new CardDO { m_id = "c" + l_i, m_type = "FABLE", m_level = l_i, m_artwork = (int)EnumArtwork.BEAST });
		}
		l_user.m_activeDeck = new List<string> { "c1", "c2", "c3" };
		Context.Instance().Set(Context.USERDATA, l_user);
		DeckManagementPanel.Instance.Show(l_user.m_cards);
		Assert.Contains("Picked 3 of 3", Line("DeckManagementPanel"));
		Click("Pick [1]");
		Assert.Contains("Picked 2 of 3", Line("DeckManagementPanel"));
		Assert.StartsWith("button ConfirmButton is disabled", GameHost.Do("click Confirm deck"));
		Click("Pick [4]");
		Click("Pick [1]");
		string l_deck = Line("DeckManagementPanel");
		Assert.Contains("Picked 3 of 3", l_deck);
		Assert.Contains("[1] BEAST (fable, level 1) | [Pick [1]]", l_deck);
		Assert.Contains("[4] BEAST (fable, level 4) (picked)", l_deck);
	}

	static void Until(Func<bool> i_done) {
		Stopwatch l_watch = Stopwatch.StartNew();
		while (!i_done()) {
			Assert.True(l_watch.Elapsed.TotalSeconds < 30, GameHost.Do("screen"));
			GameHost.Step();
		}
	}

	// A new knight, tutorial done, in the tower, on the server stand-in.
	static GameServer StartInTower() {
		Environment.SetEnvironmentVariable("GAMESERVER", "127.0.0.1");
		Environment.SetEnvironmentVariable("ANALYTICS_HOST", "127.0.0.1");
		GameServer l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		GameHost.Boot();
		Until(() => GameHost.Do("type P" + Guid.NewGuid().ToString("N").Substring(0, 8)).StartsWith("typed"));
		Until(() => GameHost.Do("click Knight").StartsWith("clicked"));
		Until(() => Engine.SceneIndex == LoadSceneManager.KNIGHT);
		return l_server;
	}

	static int FreeCard() {
		List<CardDO> l_cards = DeckManager.Instance().GetCardsByType("FABLE");
		return l_cards.FindIndex(l => !DeckManager.Instance().IsActiveCard(l.m_id)) + 1;
	}

	// An active card is refused with a popup; a free one is disenchanted into rewards.
	[Fact]
	public void DisenchantRefusesAnActiveCard() {
		GameServer l_server = StartInTower();
		try {
			int l_count = DeckManager.Instance().GetCards().Count;
			GameHost.Do("tap Disenchant");
			Click("Disenchant [1]");
			Until(() => (Line("PopupPanel") ?? "").Contains(LocalizationMan.Instance().GetValue("disench_active_card_desc")));
			Click("OK");
			GameHost.Do("tap Disenchant");
			Click("Disenchant [" + FreeCard() + "]");
			Until(() => Line("RewardsView") != null);
			Assert.Equal(l_count - 1, DeckManager.Instance().GetCards().Count);
		} finally {
			l_server.Stop();
		}
	}

	// Three cards picked in the deck panel become the active deck the next battle takes.
	[Fact]
	public void DeckOfThreePickedBecomesActive() {
		GameServer l_server = StartInTower();
		try {
			int l_free = FreeCard();
			List<string> l_expected = DeckManager.Instance().GetCards().Select(l => l.m_id).Where((l, i) => i != 0 && (i == l_free - 1 || DeckManager.Instance().IsActiveCard(l))).ToList();
			GameHost.Do("tap DeckManage");
			Click("Pick [1]");
			Click("Pick [" + l_free + "]");
			Click("Confirm deck");
			Until(() => DeckManager.Instance().GetActiveCards().Select(l => l.m_id).OrderBy(l => l).SequenceEqual(l_expected.OrderBy(l => l)));
		} finally {
			l_server.Stop();
		}
	}
}
