using System;
using System.IO;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;
using Xunit;

// The tutorial's step machine as the game's pings drive it, and its completion kept in Context.
public class TutorialTests : IDisposable {

	public TutorialTests() {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "tutorial-" + Guid.NewGuid().ToString("N") + ".json"));
		Engine.Reset();
		Engine.RegisterScene(LoadSceneManager.BATTLE, () => { });
	}

	public void Dispose() {
		Engine.Reset();
	}

	static void Expect(TutorialManager.Step i_step, params TutorialManager.Ping[] i_refused) {
		foreach (TutorialManager.Ping l_ping in i_refused) {
			TutorialManager.ping(l_ping);
		}
		Assert.Equal(i_step, TutorialManager.getStep());
	}

	// Each tower step waits for its own ping; pings of other steps leave it where it is.
	[Fact]
	public void PingsLeadThroughTheTowerIntoTheBattle() {
		Assert.False(TutorialManager.inTutorial);
		Assert.True(TutorialManager.canRollDice());

		TutorialManager.ping(TutorialManager.Ping.TOWER_INIT);
		Assert.True(TutorialManager.inTowerTutorial);
		Assert.True(PopupPanel.Instance.IsOpen());
		Expect(TutorialManager.Step.TOWER_START, TutorialManager.Ping.ENCHANT, TutorialManager.Ping.PANEL_OPEN, TutorialManager.Ping.GOTO_BATTLE);

		TutorialManager.ping(TutorialManager.Ping.DISENCHANT);
		Expect(TutorialManager.Step.ENCHANT, TutorialManager.Ping.PANEL_OPEN, TutorialManager.Ping.DISENCHANT);
		TutorialManager.ping(TutorialManager.Ping.ENCHANT);
		Expect(TutorialManager.Step.DECK_MANAGEMENT, TutorialManager.Ping.GOTO_BATTLE, TutorialManager.Ping.ENCHANT);
		TutorialManager.ping(TutorialManager.Ping.PANEL_OPEN);
		Expect(TutorialManager.Step.GOTO_BATTLE, TutorialManager.Ping.PANEL_OPEN);
		Assert.False(TutorialManager.inBattleTutorial);

		TutorialManager.ping(TutorialManager.Ping.GOTO_BATTLE);
		Assert.False(TutorialManager.inTowerTutorial);
		Assert.True(TutorialManager.inBattleTutorial);
		Assert.True(TutorialManager.inTutorial);
		Assert.False(TutorialManager.canRollDice());
		Engine.Frame(0.1f);
		Assert.Equal(LoadSceneManager.BATTLE, Engine.SceneIndex);
	}

	// Once stored as done, a later tower visit (after a fresh load of Context) starts nothing.
	[Fact]
	public void FinishedTutorialDoesNotStartAgain() {
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		Engine.Reset();

		TutorialManager.ping(TutorialManager.Ping.TOWER_INIT);
		Assert.False(TutorialManager.inTutorial);
		Assert.False(PopupPanel.Instance.IsOpen());
	}
}
