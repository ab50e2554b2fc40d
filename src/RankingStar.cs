/*
 * Shows or hides the yellowStar sprite by setting its scale to one or zero, either at once or,
 * through a LeanTween delayed call, after 0.5 seconds followed by a 0.2-second TweenScale.
 */
using UnityEngine;

public class RankingStar : MonoBehaviour {

	public UISprite darkStar;
	public UISprite yellowStar;

	void Start() {
	}
	
	public void showYellowStarAnimated() {
		LeanTween.delayedCall (0.5f, showYellow);
	}

	private void showYellow() {
		TweenScale ts = TweenScale.Begin(yellowStar.gameObject, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
	}

	public void removeYellowStar() {
		// Zero scale hides the star while its GameObject stays active.
		yellowStar.transform.localScale = Vector3.zero;
	}

	public void showYellowStar() {
		yellowStar.transform.localScale = Vector3.one;
	}

	public void removeYellowStarAnimated() {
		LeanTween.delayedCall (0.5f, removeYellow);
	}
	
	private void removeYellow() {
		TweenScale ts = TweenScale.Begin(yellowStar.gameObject, 0.2f, new Vector3(0.0f, 0.0f, 0.0f));
	}
}
