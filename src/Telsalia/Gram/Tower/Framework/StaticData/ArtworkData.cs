namespace Telsalia.Gram.Tower.Framework.StaticData {
	public class ArtworkData {
		public int artworkId;
		public string type;
		public string title;
		public EnumSoundType soundType;
	}
}
