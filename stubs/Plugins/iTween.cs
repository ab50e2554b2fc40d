// Stand-in for iTween: MoveTo, RotateTo and ValueTo tweens on the engine's frame loop (Engine.Tick), with ping-pong loops
// and onupdate/oncomplete messages sent to the target by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween {
	public enum LoopType { none, loop, pingPong }

	static readonly List<iTween> s_tweens = new List<iTween>();

	GameObject m_target;
	string m_type;
	string m_name;
	float m_time;
	float m_delay;
	float m_passed;
	bool m_started;
	bool m_reverse;
	LoopType m_loop;
	string m_onUpdate;
	string m_onComplete;
	Vector3 m_from;
	Vector3 m_to;
	float m_fromValue;
	float m_toValue;

	public static Hashtable Hash(params object[] i_args) {
		Hashtable l_hash = new Hashtable();
		for (int i = 0; i + 1 < i_args.Length; i += 2) l_hash[i_args[i]] = i_args[i + 1];
		return l_hash;
	}

	public static void MoveTo(GameObject i_target, Vector3 i_position, float i_time) {
		MoveTo(i_target, Hash("position", i_position, "time", i_time));
	}

	public static void MoveTo(GameObject i_target, Hashtable i_args) {
		iTween l_tween = Launch(i_target, "MoveTo", i_args);
		l_tween.m_to = (Vector3)i_args["position"];
	}

	public static void RotateTo(GameObject i_target, Vector3 i_rotation, float i_time) {
		iTween l_tween = Launch(i_target, "RotateTo", Hash("time", i_time));
		l_tween.m_to = i_rotation;
	}

	public static void ValueTo(GameObject i_target, Hashtable i_args) {
		iTween l_tween = Launch(i_target, "ValueTo", i_args);
		l_tween.m_fromValue = Convert.ToSingle(i_args["from"]);
		l_tween.m_toValue = Convert.ToSingle(i_args["to"]);
	}

	public static void Stop(GameObject i_target) {
		s_tweens.RemoveAll(l => ReferenceEquals(l.m_target, i_target));
	}

	public static void StopByName(string i_name) {
		s_tweens.RemoveAll(l => l.m_name == i_name);
	}

	public static int Count(GameObject i_target) {
		return s_tweens.FindAll(l => ReferenceEquals(l.m_target, i_target)).Count;
	}

	public static int Count(GameObject i_target, string i_type) {
		return s_tweens.FindAll(l => ReferenceEquals(l.m_target, i_target) && string.Equals(l.m_type, i_type, StringComparison.OrdinalIgnoreCase)).Count;
	}

	static iTween Launch(GameObject i_target, string i_type, Hashtable i_args) {
		if (FrameHook.Hook(Update)) s_tweens.Clear();
		s_tweens.RemoveAll(l => ReferenceEquals(l.m_target, i_target) && l.m_type == i_type);
		iTween l_tween = new iTween {
			m_target = i_target,
			m_type = i_type,
			m_name = (string)i_args["name"],
			m_time = i_args.ContainsKey("time") ? Convert.ToSingle(i_args["time"]) : 1,
			m_delay = i_args.ContainsKey("delay") ? Convert.ToSingle(i_args["delay"]) : 0,
			m_loop = i_args.ContainsKey("looptype") ? (LoopType)i_args["looptype"] : LoopType.none,
			m_onUpdate = (string)i_args["onupdate"],
			m_onComplete = (string)i_args["oncomplete"]
		};
		s_tweens.Add(l_tween);
		return l_tween;
	}

	static float Near(float i_from, float i_to) {
		return i_from + (((i_to - i_from) % 360 + 540) % 360 - 180);
	}

	static void Update(float i_dt) {
		foreach (iTween l_tween in s_tweens.ToArray()) {
			if (!s_tweens.Contains(l_tween)) continue;
			if (l_tween.m_target == null) s_tweens.Remove(l_tween);
			else l_tween.Step(i_dt);
		}
	}

	void Step(float i_dt) {
		if (m_delay > 0) {
			m_delay -= i_dt;
			if (m_delay > 0) return;
			i_dt = -m_delay;
		}
		Transform l_tr = m_target.transform;
		if (!m_started) {
			m_started = true;
			if (m_type == "MoveTo") m_from = l_tr.position;
			if (m_type == "RotateTo") {
				m_from = l_tr.rotation.eulerAngles;
				m_to = new Vector3(Near(m_from.x, m_to.x), Near(m_from.y, m_to.y), Near(m_from.z, m_to.z));
			}
		}
		m_passed += i_dt;
		// Progress here is always linear; iTween eases by default (easeOutExpo) and honours an
		// easetype argument.
		float l_ratio = m_time <= 0 ? 1 : Math.Min(1, m_passed / m_time);
		float l_pos = m_reverse ? 1 - l_ratio : l_ratio;
		if (m_type == "MoveTo") l_tr.position = m_from + (m_to - m_from) * l_pos;
		else if (m_type == "RotateTo") l_tr.rotation = Quaternion.Euler(m_from.x + (m_to.x - m_from.x) * l_pos, m_from.y + (m_to.y - m_from.y) * l_pos, m_from.z + (m_to.z - m_from.z) * l_pos);
		else if (m_onUpdate != null) m_target.SendMessage(m_onUpdate, m_fromValue + (m_toValue - m_fromValue) * l_pos);
		if (l_ratio < 1) return;
		if (m_loop == LoopType.none) s_tweens.Remove(this);
		else {
			m_passed = 0;
			if (m_loop == LoopType.pingPong) m_reverse = !m_reverse;
		}
		if (m_onComplete != null) m_target.SendMessage(m_onComplete);
	}
}
