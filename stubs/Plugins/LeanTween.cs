// Stand-in for LeanTween: tweens of position, scale, rotation and values, run on the engine's frame loop (Engine.Tick).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutSine, easeInBack, easeOutBack, easeOutBounce, easeShake }

public class LTDescr {
	internal GameObject m_target;
	internal bool m_hasTarget;
	internal float m_delay;
	internal float m_time;
	internal float m_passed;
	internal Func<Action<float>> m_start;
	internal Action<float> m_apply;
	internal Action m_onComplete;
	internal LeanTweenType m_ease = LeanTweenType.linear;

	public LTDescr setDelay(float i_delay) {
		m_delay = i_delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType i_ease) {
		m_ease = i_ease;
		return this;
	}

	public LTDescr setOnComplete(Action i_onComplete) {
		m_onComplete = i_onComplete;
		return this;
	}

	internal float Eased(float i_ratio) {
		if (m_ease == LeanTweenType.easeShake) return (float)Math.Sin(i_ratio * Math.PI * 2) * (1 - i_ratio);
		// Every other ease runs linear in this stub, where LeanTween gives easeOutSine,
		// easeInBack, easeOutBack and easeOutBounce their own curves.
		return i_ratio;
	}

	// Returns true when finished.
	internal bool Step(float i_dt) {
		if (m_delay > 0) {
			m_delay -= i_dt;
			if (m_delay > 0) return false;
			i_dt = -m_delay;
		}
		if (m_apply == null && m_start != null) m_apply = m_start();
		m_passed += i_dt;
		float l_ratio = m_time <= 0 ? 1 : Math.Min(1, m_passed / m_time);
		if (m_apply != null) m_apply(Eased(l_ratio));
		return l_ratio >= 1;
	}
}

public static class LeanTween {
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();

	static LTDescr Add(GameObject i_go, float i_time, Func<Action<float>> i_start) {
		if (FrameHook.Hook(Update)) s_tweens.Clear();
		LTDescr l_tween = new LTDescr { m_target = i_go, m_hasTarget = i_go != null, m_time = i_time, m_start = i_start };
		s_tweens.Add(l_tween);
		return l_tween;
	}

	static void Update(float i_dt) {
		foreach (LTDescr l_tween in s_tweens.ToArray()) {
			if (!s_tweens.Contains(l_tween)) continue;
			if (l_tween.m_hasTarget && l_tween.m_target == null) {
				s_tweens.Remove(l_tween);
			} else if (l_tween.Step(i_dt)) {
				s_tweens.Remove(l_tween);
				if (l_tween.m_onComplete != null) l_tween.m_onComplete();
			}
		}
	}

	public static LTDescr delayedCall(float i_delay, Action i_callback) {
		return Add(null, i_delay, null).setOnComplete(i_callback);
	}

	public static LTDescr value(GameObject i_go, Action<float> i_onUpdate, float i_from, float i_to, float i_time) {
		return Add(i_go, i_time, () => r => i_onUpdate(i_from + (i_to - i_from) * r));
	}

	public static LTDescr move(GameObject i_go, Vector3 i_to, float i_time) {
		Transform l_tr = i_go.transform;
		return Add(i_go, i_time, () => {
			Vector3 l_from = l_tr.position;
			return r => l_tr.position = l_from + (i_to - l_from) * r;
		});
	}

	public static LTDescr scale(GameObject i_go, Vector3 i_to, float i_time) {
		Transform l_tr = i_go.transform;
		return Add(i_go, i_time, () => {
			Vector3 l_from = l_tr.localScale;
			return r => l_tr.localScale = l_from + (i_to - l_from) * r;
		});
	}

	public static LTDescr rotateX(GameObject i_go, float i_to, float i_time) {
		Transform l_tr = i_go.transform;
		return Add(i_go, i_time, () => {
			Vector3 l_from = l_tr.localRotation.eulerAngles;
			return r => l_tr.localRotation = Quaternion.Euler(l_from.x + (i_to - l_from.x) * r, l_from.y, l_from.z);
		});
	}

	public static LTDescr rotateAround(GameObject i_go, Vector3 i_axis, float i_add, float i_time) {
		Transform l_tr = i_go.transform;
		return Add(i_go, i_time, () => {
			Quaternion l_from = l_tr.localRotation;
			return r => l_tr.localRotation = l_from * Quaternion.AngleAxis(i_add * r, i_axis);
		});
	}

	public static void cancel(GameObject i_go) {
		s_tweens.RemoveAll(l => ReferenceEquals(l.m_target, i_go));
	}
}

// Subscribes a plug-in's update to Engine.Tick; true when it was not subscribed (first use or after Engine.Reset, which
// drops every subscriber), so the plug-in forgets the tweens of the previous run.
static class FrameHook {
	static readonly FieldInfo s_tick = typeof(Engine).GetField("Tick", BindingFlags.NonPublic | BindingFlags.Static);

	internal static bool Hook(Action<float> i_update) {
		Delegate l_tick = (Delegate)s_tick.GetValue(null);
		if (l_tick != null && l_tick.GetInvocationList().Contains(i_update)) return false;
		Engine.Tick += i_update;
		return true;
	}
}
