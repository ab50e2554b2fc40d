using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class SkillDO {
		public enum DiceType {
			BLUE = 0,
			RED = 1,
			GREEN = 2
		}

		public int m_type;
		public int m_level;
		public float m_multiplier;
		public List<DiceType> m_dice;
	}
}
