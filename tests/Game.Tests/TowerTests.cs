using System;
using System.Linq;
using GameServerStandIn;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;
using Xunit;

// The tower home, crafting, the settings and the debug GUI played from the start through GameHost, the tutorial switched off.
public class TowerTests : IDisposable {

	readonly GameServer m_server = Play.Serve("tower");

	public TowerTests() {
		Context.Instance().Set(TutorialManager.DONE_KEY, "true", true);
		Play.StartToHome("Knight", LoadSceneManager.KNIGHT);
	}

	public void Dispose() {
		Engine.Reset();
		m_server.Stop();
	}

	static string Text(string i_key) {
		return Play.Text(i_key);
	}

	static string Line(string i_root) {
		return GameHost.Do("screen").Split('\n').FirstOrDefault(l => l.StartsWith(i_root + ": ")) ?? "";
	}

	static void Tap(string i_name) {
		Assert.StartsWith("tapped", GameHost.Do("tap " + i_name));
	}

	static void Opens<T>(string i_trigger) where T : UIPanel<T> {
		Tap(i_trigger);
		Assert.True(UIPanel<T>.Instance.IsOpen(), i_trigger + "\n" + GameHost.Do("screen"));
		UIPanel<T>.Instance.Hide();
	}

	// Every trigger opens its panel, a drag scrolls the camera, the craft timer counts, resources show.
	[Fact]
	public void TowerHomeWorks() {
		Assert.Equal("ResDisplaySALT: 100", Line("ResDisplaySALT"));
		Assert.Equal("ResDisplayFABLE: 10", Line("ResDisplayFABLE"));
		Assert.Equal("ResDisplayGREEK: 0", Line("ResDisplayGREEK"));
		Opens<BattleSelectionPanel>("Battle");
		Opens<CraftPanel>("EnchantFable");
		Opens<DisenchantPanel>("Disenchant");
		Opens<DeckManagementPanel>("DeckManage");
		Opens<ProfilePanel>("Profile");
		Opens<SocialPanel>("Social");
		Opens<ShopPanel>("Shop");
		Opens<RankDescPanel>("RankBadge");
		Tap("EnchantGreek");
		Assert.False(CraftPanel.Instance.IsOpen());
		Animation l_wave = GameObject.Find("PlayAnimation").animation;
		Tap("PlayAnimation");
		Tap("PlayAnimation");
		Assert.False(l_wave["wave"].enabled);
		Tap("PlayAnimation");
		Assert.True(l_wave["wave"].enabled);

		float l_y = Camera.main.transform.position.y;
		GameHost.Do("drag 240,100 240,600");
		Play.Pass(1f);
		Assert.NotEqual(l_y, Camera.main.transform.position.y);
		// The camera stands at its limit, so a drag that ends on a trigger and holds still there is no tap.
		Vector3 l_battle = Camera.main.WorldToScreenPoint(GameObject.Find("Battle").transform.position);
		GameHost.Do("drag " + (int)l_battle.x + "," + ((int)l_battle.y - 40) + " Battle");
		Assert.False(BattleSelectionPanel.Instance.IsOpen());

		Tap("EnchantFable");
		Play.Click(Text("craft_btn").Replace("{0}", "1"));
		Play.Shows("ResDisplaySALT: 90", 3f);
		Assert.True(Play.Until(() => Line("CraftTimeFABLE") == "CraftTimeFABLE: 03", 4f), Line("CraftTimeFABLE"));
		Assert.True(Play.Until(() => Line("CraftTimeFABLE") == "CraftTimeFABLE: 02", 2f), Line("CraftTimeFABLE"));
		Play.Shows("CraftTimeFABLE: " + Text("memory_ready"), 5f);
	}

	// A craft takes its costs, a locked level and a second craft are refused, salt finishes it, the card is added.
	[Fact]
	public void CraftingACard() {
		int l_cards = DeckManager.Instance().GetCards().Count;
		Tap("EnchantFable");
		Play.Click(Text("craft_btn").Replace("{0}", "2"));
		Play.Shows(Text("not_unlocked_title"));
		Play.Click(Text("popup_btn_default_txt"));
		Tap("EnchantFable");
		Play.Click(Text("craft_btn").Replace("{0}", "1"));
		Assert.Equal(90, ResourceManager.Instance().GetResource("SALT"));
		CraftPanel.Instance.Show("FABLE");
		Play.Click(Text("craft_btn").Replace("{0}", "1"));
		Play.Shows(Text("already_crafting_title"));
		Play.Click(Text("popup_btn_default_txt"));
		Tap("EnchantFable");
		Play.Shows(Text("finish_with_salt_title"));
		Play.Click(Text("finish_with_salt_yes_btn"));
		Assert.Equal(85, ResourceManager.Instance().GetResource("SALT"));
		Tap("EnchantFable");
		Play.Shows(Text("rewards_title"));
		Assert.Equal(l_cards + 1, DeckManager.Instance().GetCards().Count);
		Tap("CloseRewardPanel");
		Assert.False(RewardsView.Instance.IsOpen());
	}

	// The sound switches mute the effects and stop the music; the language list turns the panel Spanish.
	[Fact]
	public void SettingsSwitchSoundAndLanguage() {
		Play.Click("Show Settings");
		AudioSource.Played.Clear();
		Play.Click(Text("settings_ambient_on"));
		Play.Click(Text("settings_effects_on"));
		Tap("Profile");
		Assert.Empty(AudioSource.Played);
		ProfilePanel.Instance.Hide();
		Play.Click(Text("settings_ambient_off"));
		Assert.Equal(new[] { "AMBIENT_" + LoadSceneManager.KNIGHT }, AudioSource.Played);
		Play.Click(Text("settings_effects_off"));
		Tap("Profile");
		Assert.Contains("UI_MENU_PROFILE", AudioSource.Played);
		ProfilePanel.Instance.Hide();

		Play.Click("Language_es");
		Assert.Equal("es", Localization.language);
		Play.Shows("Ajustes");
		Play.Shows("Música: sí");
	}

	// The debug GUI opens and its buttons act.
	[Fact]
	public void TestGuiButtons() {
		Play.Click("Show Test GUI");
		Play.Shows("[Hide Test GUI]");
		Play.Click("Show Res");
		Play.Shows("SALT: 100");
		Play.Click("Thanks captain obvious.");
		Play.Click("Pick Active Card");
		string[] l_ids = DeckManager.Instance().GetCards().Select(l => l.m_id).Reverse().Take(3).OrderBy(l => l).ToArray();
		foreach (string l_id in l_ids) {
			Play.Click(l_id);
		}
		Assert.Equal(l_ids, DeckManager.Instance().GetActiveCards().Select(l => l.m_id).OrderBy(l => l));
		Play.Click("Open Shop");
		Assert.True(ShopPanel.Instance.IsOpen());
	}
}
