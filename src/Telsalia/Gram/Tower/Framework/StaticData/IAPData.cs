namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class IAPData {
		public string platform;
		public string key;
	}
}
