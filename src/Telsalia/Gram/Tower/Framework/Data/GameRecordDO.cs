namespace Telsalia.Gram.Tower.Framework.Data {
	public class GameRecordDO {
		/// <summary>
		/// Incremented by Rules.Apply on each completed craft and disenchant.
		/// </summary>
		public int m_enchanted;
		public int m_disenchanted;
	}
}
