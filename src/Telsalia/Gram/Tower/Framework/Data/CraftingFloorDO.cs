namespace Telsalia.Gram.Tower.Framework.Data {
	public class CraftingFloorDO {
		public int m_levelUnlocked;
		/// <summary>
		/// 0 means idle; Rules refuses a new craft while it is non-zero.
		/// </summary>
		public int m_craftTargetLevel;
		public long m_startTime;
	}
}
