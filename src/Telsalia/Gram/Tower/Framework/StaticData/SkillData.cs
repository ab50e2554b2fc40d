namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class SkillData {
		public static string[] DICE = { "BLUE", "RED", "GREEN" };
		public static int[] DICECOUNTPERSKILLLEVEL = { 1, 2, 3 };

		public int type;
		public int level;
		public float baseVal;
		public float minMultiplier;
	}
}
