/*
 * Four animation states: idle, and work with its start and end.
 */
using UnityEngine;
namespace Telsalia.Gram.Tower.Animation {
public enum EnumAnimation {
	ANIM_IDLE,
	ANIM_WORK,
	ANIM_WORK_START,
	ANIM_WORK_END
}
}
