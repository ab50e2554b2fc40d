namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class CardData {
		public int level;
		public int baseHP;
		public long costSalt;
		public long costUQ;
		public int craftTime;
		public double minMultiplier;
		public int slot1level;
		public int slot2level;
		public int slot3level;
		public double chanceAdv;
		public double chanceCur;
		public double chanceLow;
		public double chanceRare;
	}
}
