using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework.StaticData;

namespace Telsalia.Gram.Tower.Framework {
	public class DataManager {
		public static CardData GetCardDataByLevel(int i_level) {
			return Context.Instance().Get<List<CardData>>(Context.CARDDATA).Find(l => l.level == i_level);
		}

		public static SkillData GetSkillByTypeAndLevel(int i_type, int i_level) {
			return Context.Instance().Get<List<SkillData>>(Context.SKILLDATA).Find(l => l.type == i_type && l.level == i_level);
		}

		public static List<ArtworkData> GetArtworkRange(string i_type) {
			return Context.Instance().Get<List<ArtworkData>>(Context.ARTDATA).FindAll(l => l.type == i_type);
		}

		public static ArtworkData GetArtwork(int i_id) {
			// Returns null when art data is not loaded.
			List<ArtworkData> l_all = Context.Instance().Get<List<ArtworkData>>(Context.ARTDATA);
			return l_all == null ? null : l_all.Find(l => l.artworkId == i_id);
		}

		public static List<EnumSkill> GetUniqueSkillTypes() {
			List<EnumSkill> l_types = new List<EnumSkill>();
			foreach (SkillData l_skill in Context.Instance().Get<List<SkillData>>(Context.SKILLDATA)) {
				if (!l_types.Contains((EnumSkill)l_skill.type)) {
					l_types.Add((EnumSkill)l_skill.type);
				}
			}
			return l_types;
		}

		/// <summary>
		/// Entry n is the xp for level n+1, entry 0 unused: [0,100,250] with 120 xp gives level 2;
		/// the list length caps the level.
		/// </summary>
		public static int GetLevelForXP(int i_xp) {
			List<int> l_levels = Context.Instance().Get<List<int>>(Context.XPDATA);
			int l_level = 1;
			while (l_level < l_levels.Count && l_levels[l_level] <= i_xp) {
				l_level++;
			}
			return l_level;
		}

		public static int GetMaxScoreForRank(int i_rank) {
			// Ranks are 1-based: rank 1 reads entry 0.
			return Context.Instance().Get<List<int>>(Context.RANKDATA)[i_rank - 1];
		}
	}
}
