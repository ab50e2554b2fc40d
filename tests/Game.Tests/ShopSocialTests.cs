using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using UnityEngine;
using Xunit;

// The shop's purchase (refused by billing, and paid when a test says so) and a friend challenged from the social panel,
// each from the start on the server stand-in.
public class ShopSocialTests : IDisposable {

	readonly GameServer m_server;
	Process m_other;

	public ShopSocialTests() {
		Environment.SetEnvironmentVariable("GAMESERVER", "127.0.0.1");
		Environment.SetEnvironmentVariable("ANALYTICS_HOST", "127.0.0.1");
		m_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
	}

	public void Dispose() {
		// These are process-wide, so each is reset for the next test: a paid flag left set would
		// let any later purchase through.
		GoogleIAB.testPaid = false;
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("FB_FRIENDS", null);
		if (m_other != null) {
			m_other.Kill();
		}
		Engine.Reset();
		m_server.Stop();
	}

	// A fresh player file whose tutorial is done.
	static string Prefs() {
		// A new file per call, so two calls in one test give two separate players.
		string l_file = Path.Combine(Path.GetTempPath(), "shopsocial-" + Guid.NewGuid().ToString("N") + ".json");
		Environment.SetEnvironmentVariable("PLAYERPREFS", l_file);
		// The reset comes after PLAYERPREFS changes, and the done flag is set after the reset, so
		// the flag is stored in the new file.
		Engine.Reset();
		FB.IsLoggedIn = false;
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		return l_file;
	}

	static void Until(Func<bool> i_done) {
		Stopwatch l_watch = Stopwatch.StartNew();
		while (!i_done()) {
			// A stuck wait fails after 60 seconds instead of hanging the run.
			Assert.True(l_watch.Elapsed.TotalSeconds < 60);
			GameHost.Step();
		}
	}

	static bool Shows(string i_text) {
		// Only labels active in the hierarchy count; a null text reads as empty.
		return Engine.Objects.Any(l => l.activeInHierarchy && l.GetComponent<UILabel>() != null && (l.GetComponent<UILabel>().text ?? "").Contains(i_text));
	}

	// A new player with the tutorial done, from the start to the knight's tower.
	static void StartGame(string i_name) {
		Prefs();
		GameHost.Boot();
		// Each command is repeated until it is accepted, since the target may not exist yet on the
		// first frames.
		Until(() => GameHost.Do("type " + i_name).StartsWith("typed"));
		Until(() => GameHost.Do("click Knight").StartsWith("clicked"));
		Until(() => Engine.SceneIndex == LoadSceneManager.KNIGHT);
	}

	[Fact]
	public void PurchaseRefusedUnpaidAndAppliedWhenPaid() {
		StartGame("Buyer" + DateTime.Now.Millisecond);
		ShopPanel.Instance.Show();
		// The panel gets a few frames to build its buttons before the click.
		GameHost.Run(0.2f);
		GameHost.Do("click Buy 40");
		Until(() => Shows(LocalizationMan.Instance().GetValue("shop_error_desc")));
		// Read after the refusal, so the check below counts only the paid purchase: a balance of
		// 100 must become 140.
		long l_salt = ResourceManager.Instance().GetResource(ResourceManager.SALT);

		GoogleIAB.testPaid = true;
		GameHost.Do("click Buy 40");
		Until(() => ResourceManager.Instance().GetResource(ResourceManager.SALT) == l_salt + 40);
	}

	[Fact]
	public void FriendChallengedFromTheSocialPanel() {
		// This file is the friend's; StartGame calls Prefs again, so this player gets another
		// file.
		string l_friendPrefs = Prefs();
		ProcessStartInfo l_info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		l_info.RedirectStandardInput = true;
		l_info.RedirectStandardOutput = true;
		// The child's environment is taken here, so changing FB_USER and FB_FRIENDS in this
		// process later does not reach it.
		l_info.Environment["PLAYERPREFS"] = l_friendPrefs;
		l_info.Environment["FB_USER"] = "fb-friend";
		// The two processes name each other as friends, mirroring the values set for this player
		// below.
		l_info.Environment["FB_FRIENDS"] = "fb-me";
		StringBuilder l_seen = new StringBuilder();
		m_other = Process.Start(l_info);
		// Output arrives on another thread, so every access to l_seen takes the lock.
		m_other.OutputDataReceived += (s, e) => { lock (l_seen) { l_seen.AppendLine(e.Data); } };
		m_other.BeginOutputReadLine();
		// Sends one command and lets this host run half a second. The answer is sought in all
		// output so far, not only the reply to this command.
		Func<string, string, bool> l_other = (i_command, i_answer) => {
			m_other.StandardInput.WriteLine(i_command);
			GameHost.Run(0.5f);
			lock (l_seen) {
				return l_seen.ToString().Contains(i_answer);
			}
		};
		string l_name = "Friend" + DateTime.Now.Millisecond;
		Until(() => l_other("type " + l_name, "typed"));
		Until(() => l_other("click Knight", "clicked SelectButton"));
		Until(() => l_other("tap Social", "tapped Social"));
		Until(() => l_other("click Connect", "clicked ConnectButton"));

		Environment.SetEnvironmentVariable("FB_USER", "fb-me");
		Environment.SetEnvironmentVariable("FB_FRIENDS", "fb-friend");
		StartGame("Me" + DateTime.Now.Millisecond);
		SocialPanel.Instance.Show();
		GameHost.Do("click Connect");
		// Repeated until the friend's row takes the click and a challenge is active.
		Until(() => GameHost.Do("click Challenge " + l_name).StartsWith("clicked") && MultiplayerManager.Instance().GetActiveChallenge() != null);
		Assert.Equal(l_name, MultiplayerManager.Instance().GetActiveChallenge().name);
		Until(() => l_other("screen", "challenges you to a duel"));

		// The friend accepts; when it leaves the friendly battle, this player wins and can be challenged again.
		Until(() => l_other("click Accept", "clicked"));
		// The friend is killed only once the battle waits for a card, so it leaves during the
		// battle.
		Until(() => Battle.instance != null && (Battle.instance.state == Battle.STATE.HOME_SELECTCARD || Battle.instance.state == Battle.STATE.VISITOR_SELECTCARD));
		m_other.Kill();
		Until(() => Shows(LocalizationMan.Instance().GetValue("battle_win_title")));
		GameHost.Do("click " + LocalizationMan.Instance().GetValue("battle_win_btn"));
		PacketRouter l_router = new PacketRouter();
		// A challenge from a user outside the friend list comes first; the wait below looks only
		// for the friend's prompt.
		l_router.route(new ComTicket(null, null, null) { Response = new Packet(new MultiplayerManager.Challenge { challengeUser = "not-a-friend" }) });
		l_router.route(new ComTicket(null, null, null) { Response = new Packet(new MultiplayerManager.Challenge { challengeUser = SocialManager.Instance().GetFriends()[0].userId }) });
		Until(() => Shows(l_name + " challenges you to a duel"));
	}
}
