using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class CardDO {
		/// <summary>
		/// Id listed by m_activeDeck; Rules.cardOf matches on it.
		/// </summary>
		public string m_id;
		public string m_type;
		public int m_level;
		public int m_artwork;
		public double m_multiplier;
		public List<SkillDO> m_skills;
	}
}
