using Telsalia.Gram.Tower.Animation;
using UnityEngine;

/// <summary>
/// The tower character: walks to the station a trigger names (the trigger object of that name) and
/// plays an animation there a number of times, then idles again.
/// </summary>
public class AnimationsManager : MonoBehaviour {

	public enum animationPositions {
		PROFILE,
		BATTLE,
		CRAFT_FABLE,
		CRAFT_GREEK,
		SHOP,
		SOCIAL
	}

	private const float WALK_TIME = 0.5f;
	private static readonly string[] STATIONS = { "Profile", "Battle", "EnchantFable", "EnchantGreek", "Shop", "Social" };

	private static AnimationsManager s_instance;

	public static AnimationsManager Instance {
		get {
			if (s_instance == null) {
				s_instance = new GameObject("AnimationsManager").AddComponent<AnimationsManager>();
			}
			return s_instance;
		}
	}

	void Awake() {
		s_instance = this;
	}

	/// <summary>i_idleAfter: go back to the idle clip once the count is played.</summary>
	public void setAnimation(EnumAnimation i_anim, int i_count, animationPositions i_pos, bool i_idleAfter) {
		GameObject l_station = GameObject.Find(STATIONS[(int)i_pos]);
		if (l_station == null || animation == null) {
			return;
		}
		Vector3 l_target = new Vector3(l_station.transform.position.x, transform.position.y, transform.position.z);
		LeanTween.cancel(gameObject);
		LeanTween.move(gameObject, l_target, WALK_TIME).setOnComplete(delegate {
			string l_clip = clipName(i_anim);
			animation.Play(l_clip);
			for (int l_i = 1; l_i < i_count; l_i++) {
				animation.PlayQueued(l_clip);
			}
			if (i_idleAfter) {
				animation.PlayQueued(clipName(EnumAnimation.ANIM_IDLE));
			}
		});
	}

	private static string clipName(EnumAnimation i_anim) {
		return i_anim.ToString().Substring("ANIM_".Length).ToLower();
	}
}
