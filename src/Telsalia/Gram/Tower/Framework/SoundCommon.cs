/*
 * Skill codes use explicit, gapped values; sound types number zero to three.
 */
using UnityEngine;
namespace Telsalia.Gram.Tower.Framework {
public enum EnumSkill {
	BASIC_ATTACK = 100,
	DAMAGE = 101,
	HEAL = 201,
	STUN_1_ROUND = 301,
}

public enum EnumSoundType {
	BASIC = 0,
	FIRE = 1,
	LIGTHNING = 2,
	POISON = 3,
}
}
