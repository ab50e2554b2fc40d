namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class SocialGameData {
		public string id;
		public string name;
		public string[] ssoTypes;
	}
}
