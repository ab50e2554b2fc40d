// Stand-in for the game server's user store and static data: users in memory (kept while the process lives, across
// Stop/Start), new users registered with a starter deck built from Resources/StaticData.json.
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx;
using Telsalia.Gram.Tower.Framework;
using Telsalia.Gram.Tower.Framework.Data;
using Telsalia.Gram.Tower.Framework.StaticData;
using Telsalia.Gram.Tower.Framework.Tools;

namespace GameServerStandIn
{
	public class StaticSet
	{
		public Dictionary<string, object> Raw;
		public List<CardData> Cards;
		public List<SkillData> Skills;
		public List<ArtworkData> Art;
		public List<int> Ranks;

		public static StaticSet Load()
		{
			StaticSet l_set = new StaticSet();
			l_set.Raw = JsonReader.Deserialize<Dictionary<string, object>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "StaticData.json")));
			l_set.Cards = typed<List<CardData>>(l_set.Raw[Context.CARDDATA]);
			l_set.Skills = typed<List<SkillData>>(l_set.Raw[Context.SKILLDATA]);
			l_set.Art = typed<List<ArtworkData>>(l_set.Raw[Context.ARTDATA]);
			l_set.Ranks = typed<List<int>>(l_set.Raw[Context.RANKDATA]);
			return l_set;
		}

		private static T typed<T>(object i_plain)
		{
			return JsonReader.Deserialize<T>(JsonWriter.Serialize(i_plain));
		}
	}

	public class Users
	{
		public const long START_SALT = 100;
		public const long START_SHARDS = 10;

		private readonly Dictionary<string, UserDO> m_users = new Dictionary<string, UserDO>();
		private readonly Dictionary<string, List<string>> m_friendFbIds = new Dictionary<string, List<string>>();
		private readonly HashSet<string> m_usedOrders = new HashSet<string>();
		private readonly Random m_random = new Random();

		public UserDO Get(string i_userId)
		{
			UserDO l_user;
			return i_userId != null && m_users.TryGetValue(i_userId, out l_user) ? l_user : null;
		}

		public IEnumerable<UserDO> All()
		{
			return m_users.Values;
		}

		public UserDO ByFbId(string i_fbId)
		{
			foreach (UserDO l_user in m_users.Values)
			{
				if (i_fbId != null && i_fbId == l_user.m_profile.m_fbid)
				{
					return l_user;
				}
			}
			return null;
		}

		public List<string> FriendFbIds(string i_userId)
		{
			List<string> l_ids;
			return m_friendFbIds.TryGetValue(i_userId, out l_ids) ? l_ids : new List<string>();
		}

		public void SetFriendFbIds(string i_userId, List<string> i_fbIds)
		{
			m_friendFbIds[i_userId] = i_fbIds ?? new List<string>();
		}

		public bool UseOrder(string i_orderId)
		{
			return m_usedOrders.Add(i_orderId);
		}

		public UserDO Register(string i_userId, StaticSet i_static)
		{
			UserDO l_user = new UserDO();
			l_user.m_id = string.IsNullOrEmpty(i_userId) ? (string)ObjectId.NewObjectId() : i_userId;
			l_user.m_profile.m_register = Time.CurrentTimeInMillis();
			l_user.m_resources.m_resourceMap["SALT"] = START_SALT;
			l_user.m_resources.m_resourceMap["FABLE"] = START_SHARDS;
			l_user.m_resources.m_resourceMap["GREEK"] = 0;
			CraftingFloorDO l_floor = new CraftingFloorDO();
			l_floor.m_levelUnlocked = 1;
			l_user.m_crafting["FABLE"] = l_floor;
			for (int i = 0; i < 4; i++)
			{
				CardDO l_card = starterCard(i_static);
				l_user.m_cards.Add(l_card);
				if (i < 3)
				{
					l_user.m_activeDeck.Add(l_card.m_id);
				}
			}
			m_users[l_user.m_id] = l_user;
			Console.WriteLine("[server] registered " + l_user.m_id);
			return l_user;
		}

		private CardDO starterCard(StaticSet i_static)
		{
			CardData l_data = i_static.Cards.Find(l => l.level == 1);
			List<ArtworkData> l_art = i_static.Art.FindAll(l => l.type == "FABLE");
			CardDO l_card = new CardDO();
			l_card.m_id = (string)ObjectId.NewObjectId();
			l_card.m_type = "FABLE";
			l_card.m_level = 1;
			l_card.m_artwork = l_art[m_random.Next(l_art.Count)].artworkId;
			l_card.m_multiplier = l_data.minMultiplier + m_random.Next(100) / 100.0 * (1 - l_data.minMultiplier);
			l_card.m_skills = new List<SkillDO>();
			int[] l_slots = { l_data.slot1level, l_data.slot2level, l_data.slot3level };
			for (int i = 0; i < 3; i++)
			{
				if (l_slots[i] > 0)
				{
					l_card.m_skills.Add(skill(i_static, i == 0 ? (int)EnumSkill.BASIC_ATTACK : passive(i_static), l_slots[i]));
				}
			}
			return l_card;
		}

		private int passive(StaticSet i_static)
		{
			List<SkillData> l_passives = i_static.Skills.FindAll(l => l.type != 0 && l.type != (int)EnumSkill.BASIC_ATTACK);
			return l_passives[m_random.Next(l_passives.Count)].type;
		}

		private SkillDO skill(StaticSet i_static, int i_type, int i_level)
		{
			SkillData l_data = i_static.Skills.Find(l => l.type == i_type && l.level == i_level);
			SkillDO l_skill = new SkillDO();
			l_skill.m_type = i_type;
			l_skill.m_level = i_level;
			l_skill.m_multiplier = l_data.minMultiplier + m_random.Next(100) / 100f * (1 - l_data.minMultiplier);
			l_skill.m_dice = new List<SkillDO.DiceType>();
			for (int i = 0; i < SkillData.DICECOUNTPERSKILLLEVEL[i_level - 1]; i++)
			{
				l_skill.m_dice.Add((SkillDO.DiceType)Enum.Parse(typeof(SkillDO.DiceType), SkillData.DICE[m_random.Next(SkillData.DICE.Length)], true));
			}
			return l_skill;
		}
	}
}
