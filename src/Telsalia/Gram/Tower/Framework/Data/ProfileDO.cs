namespace Telsalia.Gram.Tower.Framework.Data {
	public class ProfileDO {
		public string m_name;
		public int m_character;
		/// <summary>
		/// Rules.Apply adds twice RewardCoef per singleplayer win.
		/// </summary>
		public int m_xp;
		public long m_register;
		public string m_fbid;
		public GameRecordDO m_gameRecord = new GameRecordDO();
	}
}
