using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class RankingDO {
		public Dictionary<string, SeasonDO> m_seasonMap = new Dictionary<string, SeasonDO>();
	}
}
