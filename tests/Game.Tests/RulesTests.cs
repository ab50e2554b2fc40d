using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JsonFx;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.ComLayer.Lib;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;
using Xunit;
using D = Telsalia.Gram.Tower.Framework.Data.SkillDO.DiceType;

// The rules the jobs rest on: AI picks, slot matching, slot execution and stun, craft adjustments, name checks.
public class RulesTests {
	const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Only Next(int) is fixed. Queued values are returned as they are, ignoring i_max; once the
	/// queue is empty, real random draws follow.
	/// </summary>
	class FixedRandom : System.Random {
		public Queue<int> m_next = new Queue<int>();
		public override int Next(int i_max) { return m_next.Count > 0 ? m_next.Dequeue() : base.Next(i_max); }
	}

	static void Fresh() {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N") + ".json"));
		Environment.SetEnvironmentVariable("GAMESERVER", "127.0.0.1");
		Environment.SetEnvironmentVariable("ANALYTICS_HOST", "127.0.0.1");
		Engine.Reset();
		// "Scenes" and "Prefabs" are looked up by name in the GameHost assembly. Their Register
		// methods must run before any Resources.Load or LoadScene.
		foreach (string l_type in new[] { "Scenes", "Prefabs" }) {
			typeof(GameHost).Assembly.GetType(l_type).GetMethod("Register").Invoke(null, null);
		}
		string l_json = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "StaticData.json"));
		foreach (KeyValuePair<string, object> l_entry in JsonReader.Deserialize<Dictionary<string, object>>(l_json)) {
			Context.Instance().Set(l_entry.Key, l_entry.Value, true);
		}
	}

	static object Call(object i_target, string i_method, params object[] i_args) {
		return i_target.GetType().GetMethod(i_method, ANY).Invoke(i_target, i_args);
	}

	static object Get(object i_target, string i_field) {
		return i_target.GetType().GetField(i_field, ANY).GetValue(i_target);
	}

	static Card Make(int i_hp, EnumSkill i_type, int i_amount, params D[] i_dice) {
		Card l_card = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Cards/FableCard"))).GetComponent<Card>();
		Call(l_card, "init", "c", 100, 20);
		l_card.setHp(i_hp);
		l_card.addSlot(i_type, 1, i_amount, 1f, i_dice.ToList());
		return l_card;
	}

	static Dice[] Faces(Dice[] i_dice, params D[] i_faces) {
		for (int i = 0; i < i_faces.Length; i++) {
			// Sets each die's shown face to the colour given.
			Call(i_dice[i], "show", (int)i_faces[i]);
		}
		return i_dice;
	}

	static SkillDO Skill(int i_type, int i_level, params D[] i_dice) {
		return new SkillDO { m_type = i_type, m_level = i_level, m_multiplier = 1f, m_dice = i_dice.ToList() };
	}

	static CardDO Deck(string i_id, int i_artwork, params SkillDO[] i_skills) {
		return new CardDO { m_id = i_id, m_type = "FABLE", m_level = 3, m_artwork = i_artwork, m_multiplier = 1, m_skills = i_skills.ToList() };
	}

	static void Frames(float i_seconds) {
		for (float t = 0; t < i_seconds; t += 1f / 30f) {
			Engine.Frame(1f / 30f);
		}
	}

	[Fact]
	public void AiTargetsTheThreatActsWithTheBestCardAndHoldsWantedDice() {
		Fresh();
		Card l_dead = Make(0, EnumSkill.DAMAGE, 9, D.RED);
		Card l_healer = Make(5, EnumSkill.HEAL, 20, D.GREEN);
		Card l_hitter = Make(20, EnumSkill.DAMAGE, 3, D.BLUE, D.BLUE);
		Card l_threat = Make(5, EnumSkill.DAMAGE, 8, D.RED);
		Card[] l_self = { l_dead, l_healer, l_hitter };
		Card[] l_foes = { Make(0, EnumSkill.DAMAGE, 9, D.RED), l_threat, Make(20, EnumSkill.DAMAGE, 2, D.RED) };
		Dice[] l_dice = Faces(Enumerable.Range(0, 4).Select(i => ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Dice"))).GetComponent<Dice>()).ToArray(), D.BLUE, D.RED, D.BLUE, D.GREEN);

		// With the threat at 5 hp, the hitter (two blues matching two blue dice) goes for it. At
		// 10 hp the healer acts instead.
		Assert.Equal(new[] { l_hitter, l_threat }, new AI(l_self, l_foes, l_dice, null, null).pickCard());
		l_threat.setHp(10);
		Assert.Equal(new[] { l_healer, l_threat }, new AI(l_self, l_foes, l_dice, null, null).pickCard());
		Card[] l_deadFoes = { l_foes[0], Make(0, EnumSkill.DAMAGE, 2, D.RED) };
		// When every foe is dead, the AI targets the first.
		Assert.Same(l_deadFoes[0], new AI(l_self, l_deadFoes, l_dice, null, null).pickCard()[1]);

		l_hitter.addSlot(EnumSkill.HEAL, 1, 4, 1f, new List<D> { D.GREEN });
		// The AI holds both blues and the green the hitter's slots want, and lets the red go.
		Assert.Equal(new[] { l_dice[0], l_dice[2], l_dice[3] }, new AI(l_self, l_foes, l_dice, l_hitter, l_threat).pickFreeze());
	}

	[Fact]
	public void SlotNeedsAnUnusedDieForEachRequiredColour() {
		Fresh();
		Slot l_slot = Make(20, EnumSkill.DAMAGE, 8, D.RED, D.RED, D.BLUE).slots[0];
		Func<string, bool> l_matches = s => {
			List<Card.ConsumableColor> l_colors = s.Split(' ').Select(c => new Card.ConsumableColor((D)Enum.Parse(typeof(D), c.TrimEnd('*')), null) { isUsed = c.EndsWith("*") }).ToList();
			bool l_result = (bool)Call(l_slot, "matches", l_colors);
			// matches must not change which colours are marked used.
			Assert.Equal(s.Count(c => c == '*'), l_colors.Count(c => c.isUsed));
			return l_result;
		};
		// The slot needs RED RED BLUE. One red is missing here; a used red (*) never counts.
		Assert.False(l_matches("RED BLUE GREEN"));
		Assert.True(l_matches("BLUE GREEN RED RED"));
		Assert.True(l_matches("RED* RED BLUE RED"));
		Assert.False(l_matches("RED* RED BLUE BLUE*"));
	}

	[Fact]
	public void SlotsFireWhileDiceLastHealTheLivingAndStunLastsUntilItsSideAttacks() {
		Fresh();
		UserDO l_user = new UserDO { m_id = "u1" };
		l_user.m_profile.m_name = "Anna";
		l_user.m_profile.m_character = UserManager.KNIGHT;
		l_user.m_cards.Add(Deck("a", 100, Skill(100, 1, D.RED), Skill(301, 1, D.BLUE)));
		l_user.m_cards.Add(Deck("h", 110, Skill(201, 1, D.GREEN)));
		l_user.m_cards.Add(Deck("c", 111, Skill(101, 2, D.RED, D.RED)));
		l_user.m_activeDeck = new List<string> { "a", "h", "c" };
		Context.Instance().Set(Context.USERDATA, l_user);
		Battle.type = Battle.TYPE.SOLO;
		Engine.LoadScene(LoadSceneManager.BATTLE);
		Frames(2f);
		Card[] l_home = Battle.instance.getHomeCards();
		Card l_foe = Battle.instance.getVisitorCards()[0];
		Dice[] l_dice = (Dice[])Get(Battle.instance, "dices");
		Action<Card> l_attack = c => {
			// Every attack shows RED RED BLUE GREEN. The 8 s of frames let the slot effects
			// finish.
			Call(c, "executeSlots", Faces(l_dice, D.RED, D.RED, D.BLUE, D.GREEN), l_foe);
			Frames(8f);
		};
		l_foe.setHp(50);

		l_attack(l_home[0]);
		// 50 hp down to 44, with the foe stunned at level 1.
		Assert.Equal(44, l_foe.getHp());
		Assert.Equal(1, Get(l_foe, "levelStunned"));

		l_home[1].setHp(20);
		l_home[2].setHp(0);
		l_attack(l_home[1]);
		// Home cards go to 30 and 24, and the card at 0 hp is not healed.
		Assert.Equal(new float[] { 30, 24, 0 }, l_home.Select(c => c.getHp()));
		Assert.Equal(1, Get(l_foe, "levelStunned"));

		// A stunned attacker deals no damage, and its stun clears once its side has attacked.
		Call(l_home[0], "stun", 1);
		l_attack(l_home[0]);
		Assert.Equal(44, l_foe.getHp());
		Assert.Equal(0, Get(l_home[0], "levelStunned"));
	}

	[Fact]
	public void CraftAdjustsLevelRarityMultipliersAndUnlocksGreekAfterADay() {
		Fresh();
		UserDO l_user = new UserDO { m_id = "u1" };
		long l_now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		// Registered 23 h ago, one hour short of the Greek unlock.
		l_user.m_profile.m_register = l_now - 23 * 3600 * 1000L;
		Context.Instance().Set(Context.USERDATA, l_user);
		CraftManager l_craft = CraftManager.Instance();
		FixedRandom l_random = new FixedRandom();
		// _random is static, so this replaces it for everything in the process.
		typeof(CraftManager).GetField("_random", ANY).SetValue(null, l_random);
		Func<int, int, object> l_adjust = (level, draw) => {
			l_random.m_next.Enqueue(draw);
			return Call(l_craft, "getAdjustment", DataManager.GetCardDataByLevel(level), level);
		};
		// At level 2, draw 9 gives +1, draws 10 to 89 give 0, and draw 90 gives -1. Level 9 with
		// draw 0 gives 0.
		Assert.Equal(new object[] { 1, 0, 0, -1, 0 }, new[] { l_adjust(2, 9), l_adjust(2, 10), l_adjust(2, 89), l_adjust(2, 90), l_adjust(9, 0) });

		// craftRandomCard takes four draws. With 50 as the first the card is COMMON, with 49 it
		// stays FABLE.
		l_random.m_next = new Queue<int>(new[] { 50, 0, 50, 50 });
		CardDO l_common = l_craft.craftRandomCard(CraftManager.FABLE, 1);
		Assert.Equal(CraftManager.COMMON, l_common.m_type);
		// At these draws COMMON gets 0.45 and FABLE 0.75, and the skill carries the card's
		// multiplier.
		Assert.Equal(0.45, l_common.m_multiplier, 3);
		Assert.Equal(0.45f, l_common.m_skills.Single().m_multiplier, 3);
		l_random.m_next = new Queue<int>(new[] { 49, 0, 50, 50 });
		CardDO l_rare = l_craft.craftRandomCard(CraftManager.FABLE, 1);
		Assert.Equal(CraftManager.FABLE, l_rare.m_type);
		Assert.Equal(0.75, l_rare.m_multiplier, 3);
		CraftingFloorDO l_floor = l_craft.getCraftingFloorStatus(CraftManager.FABLE);
		l_floor.m_craftTargetLevel = 1;
		l_floor.m_startTime = l_now - 60 * 1000L;
		// CompleteCardCraft must take exactly these five draws.
		l_random.m_next = new Queue<int>(new[] { 99, 49, 0, 50, 50 });
		l_craft.CompleteCardCraft(CraftManager.FABLE);
		Assert.Empty(l_random.m_next);
		// At TOWER_START, getType gives GREEK without drawing, so 99 is still queued.
		typeof(TutorialManager).GetField("m_step", ANY).SetValue(TutorialManager.instance, TutorialManager.Step.TOWER_START);
		l_random.m_next = new Queue<int>(new[] { 99 });
		Assert.Equal(CraftManager.GREEK, Call(l_craft, "getType", CraftManager.GREEK, DataManager.GetCardDataByLevel(1)));
		Assert.Equal(99, l_random.m_next.Dequeue());

		// Null while locked. At 25 h registered the floor is unlocked at level 1.
		Assert.Null(l_craft.getCraftingFloorStatus(CraftManager.GREEK));
		UserManager.Instance().GetProfile().m_register = l_now - 25 * 3600 * 1000L;
		Assert.Equal(1, l_craft.getCraftingFloorStatus(CraftManager.GREEK).m_levelUnlocked);
		Assert.Contains(CraftManager.GREEK, l_craft.GetAvailableCardTypes());
		// Unlock time is register plus 24 h: now-25 h+24 h = now-1 h.
		Assert.Equal(l_now - 3600 * 1000L, l_craft.GetFloorUnlockTime(CraftManager.GREEK));
	}

	[Fact]
	public void NameMustHaveThreeToThirteenCharactersAndTheServersWord() {
		Fresh();
		Context.Instance().Set(Context.USERDATA, new UserDO { m_id = "u1" });
		UserManager l_users = UserManager.Instance();
		Func<string> l_popup = () => {
			string l_desc = ((UILabel)Get(PopupPanel.Instance, "m_desc")).text;
			PopupPanel.Instance.Hide();
			return l_desc;
		};
		Func<string, string> l_text = k => LocalizationMan.Instance().GetValue(k);
		// Two characters, whitespace only, fourteen characters and null all fail the length check.
		foreach (string l_bad in new[] { "ab", "   ", "Abcdefghijklmn", null }) {
			l_users.SetName(l_bad);
			Assert.Equal(l_text("invalid_name_char_count_desc"), l_popup());
		}
		// Thirteen characters passes locally. With no server started, the user error popup shows
		// and the name is not accepted.
		l_users.SetName("Abcdefghijklm");
		Assert.Equal(l_text("user_error_desc"), l_popup());
		Assert.False(l_users.IsNameOk());

		// A remote InvalidName maps to the name-exists popup.
		Call(l_users, "OnException", new RemoteException("InvalidName", "taken", "InvalidName"));
		Assert.Equal(l_text("invalid_name_name_exists_desc"), l_popup());
		// Only the server's answer sets the name and makes IsNameOk true.
		l_users.OnSetNameResponse(new Requests.SetNameRes { name = "Anna" });
		Assert.True(l_users.IsNameOk());
		Assert.Equal("Anna", Context.Instance().Get<UserDO>(Context.USERDATA).m_profile.m_name);
	}
}
