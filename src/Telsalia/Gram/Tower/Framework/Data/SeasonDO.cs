namespace Telsalia.Gram.Tower.Framework.Data {
	public class SeasonDO {
		public int m_rank;
		public int m_score;
		public long m_battleCount;
	}
}
