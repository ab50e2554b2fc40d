using System;
using System.IO;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;
using Xunit;

// Shared steps of the tests that play jobs through GameHost against the server stand-in on loopback.
public static class Play {

	// Fresh PlayerPrefs file, server and analytics on loopback; call first (before Context or Config are touched).
	public static void Env(string i_name) {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), i_name + "-" + Guid.NewGuid().ToString("N") + ".json"));
		Environment.SetEnvironmentVariable("GAMESERVER", "127.0.0.1");
		Environment.SetEnvironmentVariable("ANALYTICS_HOST", "127.0.0.1");
	}

	// Env, then the server stand-in on Config's ports; Stop it (and Engine.Reset) in Dispose.
	public static GameServer Serve(string i_name) {
		Env(i_name);
		return GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
	}

	public static string Text(string i_key) {
		return LocalizationMan.Instance().GetValue(i_key);
	}

	// Runs frames until i_done: in real time, or (i_fast) as fast as they go.
	public static bool Until(Func<bool> i_done, float i_seconds, bool i_fast = false) {
		for (float l_waited = 0f; !i_done(); l_waited += 0.1f) {
			if (l_waited > i_seconds) {
				return false;
			}
			if (!i_fast) {
				GameHost.Run(0.1f);
			}
			for (int i = 0; i_fast && i < 3; i++) {
				Engine.Frame(1f / 30f);
			}
		}
		return true;
	}

	public static void Pass(float i_seconds) {
		Until(() => false, i_seconds, true);
	}

	public static string Shows(string i_text, float i_seconds = 15f) {
		Until(() => GameHost.Do("screen").Contains(i_text), i_seconds);
		string l_screen = GameHost.Do("screen");
		Assert.Contains(i_text, l_screen);
		return l_screen;
	}

	public static void Click(string i_caption) {
		Assert.StartsWith("clicked", GameHost.Do("click " + i_caption));
	}

	// Boot, a too short name refused, a fresh name, the hero picked: ends in the hero's tower home (scene i_scene).
	public static void StartToHome(string i_hero, int i_scene) {
		GameHost.Boot();
		Shows(Text("choose_name_title"));
		GameHost.Do("type ab");
		Shows(Text("invalid_name_char_count_desc"));
		Click(Text("invalid_name_btn"));
		Shows(Text("choose_name_title"));
		GameHost.Do("type T" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Shows(Text("character_select_title"));
		Assert.StartsWith("tapped", GameHost.Do("tap " + i_hero + "Model"));
		Click(Text("character_select_but_" + i_hero.ToLower()));
		Assert.True(Until(() => Engine.SceneIndex == i_scene, 10f));
		Shows("ResDisplaySALT");
	}
}
