using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;
using Xunit;

// Jobs that need the server: a ranked match between two hosts (the second one a subprocess), the Facebook link and
// account take-over, sync from the server, the update-required prompt and analytics reaching the analytics port.
public class NetworkJobTests : IDisposable {

	readonly GameServer m_server;
	readonly StringBuilder m_seen = new StringBuilder();
	Process m_other;

	public NetworkJobTests() {
		m_server = Play.Serve("net");
	}

	public void Dispose() {
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("FB_FRIENDS", null);
		Environment.SetEnvironmentVariable("MIN_VERSION", null);
		if (m_other != null && !m_other.HasExited) {
		m_other.Kill();
		}
		Engine.Reset();
		m_server.Stop();
	}

	// A fresh player file whose tutorial is done; the engine starts over (a new device).
	static string Device() {
		Play.Env("net");
		Engine.Reset();
		FB.IsLoggedIn = false;
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		return Environment.GetEnvironmentVariable("PLAYERPREFS");
	}

	// A second host as a subprocess on its own player file.
	void StartOther() {
		ProcessStartInfo l_info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		l_info.RedirectStandardInput = true;
		l_info.RedirectStandardOutput = true;
		l_info.Environment["PLAYERPREFS"] = Device();
		m_other = Process.Start(l_info);
		m_other.OutputDataReceived += (s, e) => { lock (m_seen) { m_seen.AppendLine(e.Data); } };
		m_other.BeginOutputReadLine();
	}

	// One command typed into the second host; what it printed from then until its answer (up to 5 s).
	string Other(string i_command) {
		int l_from;
		lock (m_seen) {
			l_from = m_seen.Length;
		}
		m_other.StandardInput.WriteLine(i_command);
		string l_out = "";
		Stopwatch l_watch = Stopwatch.StartNew();
		while (!Regex.IsMatch(l_out, "(?m)^(scene|dragged|clicked|tapped|typed|no |button)") && l_watch.Elapsed.TotalSeconds < 5) {
			GameHost.Step();
			lock (m_seen) {
				l_out = m_seen.ToString(l_from, m_seen.Length - l_from);
			}
		}
		return l_out;
	}

	void OtherUntil(string i_command, string i_answer, float i_seconds = 30f) {
		Stopwatch l_watch = Stopwatch.StartNew();
		string l_out;
		while (!(l_out = Other(i_command)).Contains(i_answer)) {
			Assert.True(l_watch.Elapsed.TotalSeconds < i_seconds, i_command + " -> " + l_out);
			GameHost.Run(0.3f);
		}
	}

	static void OpenSocialAndConnect() {
		Assert.StartsWith("tapped", GameHost.Do("tap Social"));
		Play.Click(Play.Text("social_connect_btn"));
	}

	// One turn of the side whose commands i_do runs: card i_card aimed at the rival's card i_card, two flicks.
	static void PlayTurn(Func<string, string> i_do, int i_card) {
		i_do("drag home" + i_card + " away" + i_card);
		for (int i = 0; i < 2; i++) {
			Assert.True(Play.Until(() => { string l_s = i_do("screen"); return l_s.Contains(i == 0 ? "battle: HOME_SELECTCARD" : "battle: HOME_LASTROLL") && !l_s.Contains("(rolling)"); }, 30f));
			Play.Until(() => false, 1f);
			i_do("drag dice2 360,100");
		}
	}

	// Every card of one host's screen (place and name) stands on the other's with home and away swapped.
	static bool Mirrored(string i_mine, string i_theirs) {
		return i_mine.Split('\n').Where(l => l.StartsWith("home") || l.StartsWith("away"))
			.All(l => i_theirs.Contains((l.StartsWith("home") ? "away" : "home") + l.Substring(4, l.IndexOf(" | ") - 4) + " | "));
	}

	// Two players queue for a ranked match and meet in one room; both see the rival's cards; each plays a turn
	// (card and dice mirrored on the other host) that passes to the other; the rival leaves, so this player wins,
	// collects rewards and sees the rank panel.
	[Fact]
	public void RankedMatchWonWhenTheRivalLeaves() {
		StartOther();
		OtherUntil("type Rival" + DateTime.Now.Millisecond, "typed");
		OtherUntil("click Knight", "clicked");
		OtherUntil("screen", "ResDisplaySALT");
		OtherUntil("tap Battle", "tapped");
		OtherUntil("click RankedButton", "clicked");

		Device();
		Play.StartToHome("Knight", LoadSceneManager.KNIGHT);
		GameHost.Do("tap Battle");
		Play.Click(Play.Text("battle_select_ranked_btn"));
		Assert.True(Play.Until(() => Battle.instance != null && (Battle.instance.state == Battle.STATE.HOME_SELECTCARD || Battle.instance.state == Battle.STATE.VISITOR_SELECTCARD), 40f), GameHost.Do("screen"));
		Assert.True(Battle.instance.isRanked);
		Assert.All(Battle.instance.getVisitorCards(), l => Assert.NotNull(l));
		Assert.True(Play.Until(() => Mirrored(GameHost.Do("screen"), Other("screen")), 20f), GameHost.Do("screen") + "\n" + Other("screen"));

		for (int l_turn = 1; l_turn <= 2; l_turn++) {
			bool l_mine = Battle.instance.state == Battle.STATE.HOME_SELECTCARD;
			PlayTurn(l_mine ? (Func<string, string>)GameHost.Do : Other, l_turn);
			Battle.STATE l_next = l_mine ? Battle.STATE.VISITOR_SELECTCARD : Battle.STATE.HOME_SELECTCARD;
			Assert.True(Play.Until(() => Battle.instance.state == l_next, 30f), GameHost.Do("screen"));
		}
		m_other.Kill();
		Play.Shows(Play.Text("battle_win_title"), 20f);
		Play.Click(Play.Text("battle_win_btn"));
		Play.Shows(Play.Text("rewards_title"));
		Play.Shows(Play.Text("rank_reward_title"));
		Assert.Equal(1, SeasonManager.Instance().GetCurrentSeason().m_battleCount);
	}

	// A player links Facebook; a friend links too and sees that player offline (no challenge); on a new
	// device the first player's Facebook account finds the existing account, which the device takes over.
	[Fact]
	public void FacebookLinkShowsFriendsAndTakesOverAnAccount() {
		string l_run = Guid.NewGuid().ToString("N").Substring(0, 6);
		Environment.SetEnvironmentVariable("FB_USER", "fb-b" + l_run);
		Environment.SetEnvironmentVariable("FB_FRIENDS", "fb-a" + l_run);
		Device();
		Play.StartToHome("Knight", LoadSceneManager.KNIGHT);
		OpenSocialAndConnect();
		Assert.True(Play.Until(() => Context.Instance().Get<Telsalia.Gram.Tower.Framework.Data.UserDO>(Context.USERDATA).m_profile.m_fbid != null, 10f));
		string l_id = Context.Instance().Get(Context.USERID);
		string l_name = UserManager.Instance().GetProfile().m_name;
		GameHost.Quit();

		Environment.SetEnvironmentVariable("FB_USER", "fb-a" + l_run);
		Environment.SetEnvironmentVariable("FB_FRIENDS", "fb-b" + l_run);
		Device();
		Play.StartToHome("Witch", LoadSceneManager.WITCH);
		OpenSocialAndConnect();
		Play.Shows(l_name);
		Assert.EndsWith("is disabled", GameHost.Do("click Challenge " + l_name));
		Play.Shows(Play.Text("fb_item_offline"));
		GameHost.Quit();

		Environment.SetEnvironmentVariable("FB_USER", "fb-b" + l_run);
		Device();
		Play.StartToHome("Witch", LoadSceneManager.WITCH);
		OpenSocialAndConnect();
		Play.Shows(Play.Text("old_user_found_title"));
		Play.Click(Play.Text("old_user_found_yes_btn"));
		Play.Shows(Play.Text("migrate_title"));
		Play.Click("YesButton");
		Assert.True(Play.Until(() => Engine.SceneIndex == LoadSceneManager.KNIGHT, 15f));
		Assert.Equal(l_id, Context.Instance().Get(Context.USERID));
		Assert.Equal(l_name, UserManager.Instance().GetProfile().m_name);
	}

	// A local copy that drifted from the server's is replaced by the server's on a sync.
	[Fact]
	public void SyncBringsBackTheServersCopy() {
		Device();
		Play.StartToHome("Knight", LoadSceneManager.KNIGHT);
		long l_salt = ResourceManager.Instance().GetResource(ResourceManager.SALT);
		ResourceManager.Instance().ChangeResource(ResourceManager.SALT, 500);
		Play.Click("Show Test GUI");
		Play.Click("Force SYNC");
		Assert.True(Play.Until(() => ResourceManager.Instance().GetResource(ResourceManager.SALT) == l_salt, 15f));
		Play.Shows("ResDisplaySALT");
	}

	// A server whose oldest accepted version is above the client's asks for an update (in a second host, as
	// the flag stays raised for the process).
	[Fact]
	public void OldClientIsAskedToUpdate() {
		Environment.SetEnvironmentVariable("MIN_VERSION", (Config.VERSION + 1).ToString());
		StartOther();
		OtherUntil("screen", Play.Text("new_version_desc"));
	}

	// The game's events reach the analytics port as JSON lines (the server stand-in prints them).
	[Fact]
	public void AnalyticsEventsReachTheAnalyticsPort() {
		StringWriter l_out = new StringWriter();
		TextWriter l_console = Console.Out;
		Console.SetOut(TextWriter.Synchronized(l_out));
		try {
			Device();
			Play.StartToHome("Knight", LoadSceneManager.KNIGHT);
			string l_id = Context.Instance().Get(Context.USERID);
			Assert.True(Play.Until(() => l_out.ToString().Split('\n').Any(l => l.StartsWith("[analytics] ") && l.Contains("\"user.nameset\"") && l.Contains(l_id)), 15f));
		} finally {
			Console.SetOut(l_console);
		}
	}
}
