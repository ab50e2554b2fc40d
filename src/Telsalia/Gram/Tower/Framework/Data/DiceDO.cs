namespace Telsalia.Gram.Tower.Framework.Data {
	public class DiceDO {
		public int side;
		public bool isFrozen;

		public DiceDO() {
		}

		public DiceDO(int i_side, bool i_isFrozen) {
			side = i_side;
			isFrozen = i_isFrozen;
		}
	}
}
