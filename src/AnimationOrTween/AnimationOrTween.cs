/*
 * Direction and DisableCondition share signs: reverse is -1, forward is 1, and zero means neither.
 */
using UnityEngine;

namespace AnimationOrTween {
	public enum Direction{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum DisableCondition{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	public enum EnableCondition{
		DoNothing = 0,
		EnableThenPlay,
	}
}
