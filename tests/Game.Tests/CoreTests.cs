using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JsonFx;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;
using Xunit;

// The framework core: Context kept through PlayerPrefs, the static data lookups, localization, and the
// season and craft rules that rest on the static data.
public class CoreTests {
	/// <summary>
	/// Non-public instance members only, so Call cannot reach static or public methods.
	/// </summary>
	const BindingFlags PRIVATE = BindingFlags.NonPublic | BindingFlags.Instance;

	static void Fresh() {
		// Each test gets its own PlayerPrefs file, so nothing persisted by another test is seen.
		// The variable is set before Engine.Reset, which picks it up.
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N") + ".json"));
		Engine.Reset();
	}

	// As the login answer does: every top-level key of StaticData.json into Context, persisted.
	static void LoadStaticData() {
		string l_json = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "StaticData.json"));
		foreach (KeyValuePair<string, object> l_entry in JsonReader.Deserialize<Dictionary<string, object>>(l_json)) {
			Context.Instance().Set(l_entry.Key, l_entry.Value, true);
		}
	}

	/// <summary>
	/// A missing or overloaded name makes GetMethod return null or throw AmbiguousMatchException,
	/// so Invoke fails rather than silently doing nothing.
	/// </summary>
	static object Call(object i_target, string i_method, params object[] i_args) {
		return i_target.GetType().GetMethod(i_method, PRIVATE).Invoke(i_target, i_args);
	}

	[Fact]
	public void ContextKeepsPersistedValuesAndReloadsManagers() {
		Fresh();
		UserDO l_user = new UserDO { m_id = "u1" };
		l_user.m_profile.m_name = "Anna";
		Context.Instance().Set(Context.USERDATA, l_user);
		Context.Instance().Set(Context.USERID, "u1", true);
		Context.Instance().Set(Context.FRIENDS, "unsaved");
		// Engine.Reset stands for a restart. USERDATA comes back even though it was set without
		// the persist flag, while FRIENDS does not.
		Engine.Reset();

		Assert.Equal("u1", Context.Instance().Get(Context.USERID));
		Assert.Equal("Anna", Context.Instance().Get<UserDO>(Context.USERDATA).m_profile.m_name);
		Assert.Null(Context.Instance().Get(Context.FRIENDS));
		Context.Instance().Remove(Context.USERID);
		Assert.Null(Context.Instance().Get(Context.USERID));

		Assert.Null(Settings.Instance().GetLanguage());
		Context.Instance().Set(Context.SETTINGS, new Dictionary<string, object> { { "lang", "es" }, { "snd_ambient", true } });
		// Settings picks up Context.SETTINGS only on a managers reload; before it GetLanguage is
		// null.
		Context.Instance().ForceManagersReload();
		Assert.Equal("es", Settings.Instance().GetLanguage());
		Assert.True(Settings.Instance().IsSndAmbientEnabled());
	}

	[Fact]
	public void DataManagerReadsTheStaticData() {
		Fresh();
		LoadStaticData();
		// Restart after loading, so the lookups read the static data back from the player file.
		Engine.Reset();

		Assert.InRange(DataManager.GetCardDataByLevel(1).craftTime, 1, 9);
		Assert.NotNull(DataManager.GetCardDataByLevel(9));
		Assert.Equal(1, DataManager.GetSkillByTypeAndLevel((int)EnumSkill.HEAL, 1).level);
		Assert.Equal(new[] { EnumSkill.BASIC_ATTACK, EnumSkill.DAMAGE, EnumSkill.HEAL, EnumSkill.STUN_1_ROUND }, DataManager.GetUniqueSkillTypes());
		Assert.Equal(20, DataManager.GetArtworkRange("FABLE").Count);
		Assert.Equal(20, DataManager.GetArtworkRange("GREEK").Count);
		Assert.Equal(62, DataManager.GetArtworkRange("COMMON").Count);
		Assert.Equal("Zeus", Artwork.getTitle(EnumArtwork.ZEUS));
		Assert.Equal(EnumSoundType.FIRE, Artwork.getEffectType(EnumArtwork.COMMON1));
		// XP 0 is level 1; 10 is the first value at level 2, and 29 is still level 2.
		Assert.Equal(1, DataManager.GetLevelForXP(0));
		Assert.Equal(2, DataManager.GetLevelForXP(10));
		Assert.Equal(2, DataManager.GetLevelForXP(29));
		Assert.Equal(2, DataManager.GetMaxScoreForRank(25));
		Assert.Equal("YOUR_GOOGLE_PLAY_PUBLIC_KEY", Context.Instance().GetStaticData<StaticDataCollection<IAPData>>(Context.IAP).GetData(0).key);

		Context.Instance().Set(Context.USERDATA, new UserDO { m_id = "u1" });
		// craftRandomCard needs USERDATA in Context.
		CardDO l_card = CraftManager.Instance().craftRandomCard(CraftManager.GREEK, 9);
		Assert.Equal(24, l_card.m_id.Length);
		Assert.Equal(3, l_card.m_skills.Count);
		Assert.Equal(EnumSkill.BASIC_ATTACK, (EnumSkill)l_card.m_skills[0].m_type);
		Assert.All(l_card.m_skills, s => Assert.Equal(3, s.m_dice.Count));
	}

	[Fact]
	public void LocalizationTakesArgumentsAndSwitchesLanguage() {
		Fresh();
		LocalizationMan l_loc = LocalizationMan.Instance();
		Assert.Equal("5 s left", l_loc.GetValue("turnTimeLeft", "5"));
		Assert.Equal("Searching for an opponent..\nhint", l_loc.GetValue("mp_to_battle_desc", new List<string> { "..", "hint" }));
		Assert.Equal("no_such_key", l_loc.GetValue("no_such_key"));

		Settings.Instance().SetLanguage("es");
		Assert.Equal("Quedan 5 s", l_loc.GetValue("turnTimeLeft", "5"));
		Context.Instance().Set(Context.USERID, "u1", true);
		Engine.Reset();
		// Spanish still comes back after the restart, so the language choice outlives
		// Engine.Reset.
		Assert.Equal("Tu turno", LocalizationMan.Instance().GetValue("indicator_your_turn"));
	}

	[Fact]
	public void SeasonStepsThroughRanksAndDecays() {
		Fresh();
		LoadStaticData();
		UserDO l_user = new UserDO { m_id = "u1" };
		Context.Instance().Set(Context.USERDATA, l_user);
		SeasonManager l_seasons = SeasonManager.Instance();
		Assert.Equal(25, l_seasons.GetCurrentSeason().m_rank);

		// getLastSeasonId is private. With rank 10 in the previous season, the current one starts
		// at 17 after a reload instead of the default 25.
		l_user.m_ranking.m_seasonMap[(string)Call(l_seasons, "getLastSeasonId")] = new SeasonDO { m_rank = 10 };
		Context.Instance().ForceManagersReload();
		Assert.Equal(17, l_seasons.GetCurrentSeason().m_rank);

		// OnSeasonUpdated takes rank and score as reported, both down (16) and back up (17).
		Call(l_seasons, "OnSeasonUpdated", new SeasonManager.Season { rank = 16, score = 1, battleCount = 4 });
		Assert.Equal(16, l_seasons.GetCurrentSeason().m_rank);
		Assert.Equal(1, l_seasons.GetCurrentSeason().m_score);
		Call(l_seasons, "OnSeasonUpdated", new SeasonManager.Season { rank = 17, score = 2, battleCount = 5 });
		Assert.Equal(17, l_seasons.GetCurrentSeason().m_rank);
		Assert.Equal(2, l_seasons.GetCurrentSeason().m_score);
	}

	[Fact]
	public void FinishingWithSaltCostsByTier() {
		Fresh();
		LoadStaticData();
		Context.Instance().Set(Context.USERDATA, new UserDO { m_id = "u1" });
		CraftManager l_craft = CraftManager.Instance();
		// calculateSaltForDuration takes milliseconds; the lambda takes seconds. 30 s costs 5, one
		// hour 121, one day 1295, twenty days 17711.
		Func<long, long> l_salt = s => (long)Call(l_craft, "calculateSaltForDuration", s * 1000);
		Assert.Equal(5, l_salt(30));
		Assert.Equal(9, l_salt(240));
		Assert.Equal(28, l_salt(600));
		Assert.Equal(121, l_salt(3600));
		Assert.Equal(1295, l_salt(86400));
		Assert.Equal(17711, l_salt(86400 * 20));
	}

	[Fact]
	public void AudioObeysTheSoundSwitches() {
		Fresh();
		// Only CLICK gets a clip in the registered EffectDict.
		Engine.RegisterPrefab("EffectDict", () => {
			GameObject l_go = new GameObject("EffectDict");
			l_go.AddComponent<EffectDict>().CLICK = new AudioClip { name = "CLICK" };
			return l_go;
		});
		Audio.Instance().setScene(LoadSceneManager.KNIGHT);
		Audio.Instance().PlayEffect(Effect.CLICK);
		Settings.Instance().SetSndEffects(false);
		Audio.Instance().PlayEffect(Effect.CLICK);
		Audio.Instance().silenceAmbientUntilSceneChange();
		Audio.Instance().setScene(LoadSceneManager.BATTLE);
		Settings.Instance().SetSndAmbient(false);
		Settings.Instance().SetSndAmbient(true);
		// KNIGHT plays AMBIENT_2 and only the first click sounds. The silence ends at the scene
		// change to BATTLE (AMBIENT_4), and switching ambient back on plays AMBIENT_4 again.
		Assert.Equal(new[] { "AMBIENT_2", "CLICK", "AMBIENT_4", "AMBIENT_4" }, AudioSource.Played);
	}
}
