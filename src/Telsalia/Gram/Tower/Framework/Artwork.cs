using Telsalia.Gram.Tower.Framework.StaticData;
using UnityEngine;

namespace Telsalia.Gram.Tower.Framework {
	public class Artwork {
		private const float HEAL_LENGTH = 1.5f;
		private const float STUN_LENGTH = 1f;
		private const float ATTACK_LENGTH = 2f;
		private const float COMMON_ATTACK_LENGTH = 1.2f;

		public static string getTitle(EnumArtwork i_id) {
			ArtworkData l_data = DataManager.GetArtwork((int)i_id);
			// Falls back to the enum name when there is no entry or no art data loaded.
			return l_data == null ? i_id.ToString() : l_data.title;
		}

		public static Material getMaterial(EnumArtwork i_id) {
			Material l_material = new Material();
			l_material.name = i_id.ToString();
			return l_material;
		}

		public static float getAnimLength(EnumArtwork i_id, EnumSkill i_skill) {
			if (i_skill == EnumSkill.HEAL) {
				return HEAL_LENGTH;
			}
			if (i_skill == EnumSkill.STUN_1_ROUND) {
				return STUN_LENGTH;
			}
			// Ids at or after COMMON1 count as common and get the shorter 1.2 s attack.
			return (int)i_id >= (int)EnumArtwork.COMMON1 ? COMMON_ATTACK_LENGTH : ATTACK_LENGTH;
		}

		public static EnumSoundType getEffectType(EnumArtwork i_id) {
			ArtworkData l_data = DataManager.GetArtwork((int)i_id);
			return l_data == null ? EnumSoundType.BASIC : l_data.soundType;
		}
	}
}
