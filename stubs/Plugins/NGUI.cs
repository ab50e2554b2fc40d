// Stand-in for NGUI 3.x: widgets as plain components (labels, sprites, buttons, inputs, popup lists), EventDelegate,
// NGUITools, NGUI's Localization and TweenScale.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class UILabel : MonoBehaviour {
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public Color color = Color.white;
	public Effect effectStyle;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UISprite : MonoBehaviour {
	public enum Type { Simple, Sliced, Tiled, Filled }

	Type m_type;
	public string spriteName;

	public virtual Type type {
		get { return m_type; }
		set { m_type = value; }
	}
}

public class UITexture : MonoBehaviour {
	public Texture mainTexture;
}

public class UIButtonColor : MonoBehaviour {
	public enum State { Normal, Hover, Pressed, Disabled }

	public State state;

	public void SetState(State i_state, bool i_instant) {
		state = i_state;
	}
}

public class UIButton : UIButtonColor {
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public bool isEnabled = true;

	public void OnClick() {
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIInput : MonoBehaviour {
	public static UIInput current;
	public string value = "";
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public void Submit() {
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}
}

public class UIPopupList : MonoBehaviour {
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string m_value;

	public string value {
		get { return m_value; }
		set {
			if (m_value == value) return;
			m_value = value;
			UIPopupList l_old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = l_old;
		}
	}
}

public class EventDelegate {
	public delegate void Callback();

	readonly Callback m_callback;

	public EventDelegate(Callback i_callback) {
		m_callback = i_callback;
	}

	public void Execute() {
		if (m_callback != null) m_callback();
	}

	public static EventDelegate Add(List<EventDelegate> i_list, Callback i_callback) {
		EventDelegate l_del = new EventDelegate(i_callback);
		i_list.Add(l_del);
		return l_del;
	}

	public static void Execute(List<EventDelegate> i_list) {
		foreach (EventDelegate l_del in i_list.ToList()) l_del.Execute();
	}
}

public static class NGUITools {
	public static void SetActive(GameObject i_go, bool i_state) {
		i_go.SetActive(i_state);
	}

	/// <summary>
	/// This stub picks the first camera whose object is on the given layer, then falls back to
	/// Camera.main; NGUI tests each camera's culling mask instead.
	/// </summary>
	public static Camera FindCameraForLayer(int i_layer) {
		foreach (GameObject l_go in Engine.Objects) {
			Camera l_cam = l_go.GetComponent<Camera>();
			if (l_cam != null && l_go.layer == i_layer) return l_cam;
		}
		return Camera.main;
	}

	public static GameObject AddChild(GameObject i_parent) {
		GameObject l_go = new GameObject();
		l_go.transform.parent = i_parent.transform;
		l_go.layer = i_parent.layer;
		return l_go;
	}
}

public static class Localization {
	const string KEY = "Language";

	public static string[] knownLanguages {
		get {
			string l_dir = Path.Combine(Engine.ResourcesPath, "Localization");
			if (!Directory.Exists(l_dir)) return null;
			return Directory.GetFiles(l_dir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(l => l).ToArray();
		}
	}

	public static string language {
		get { return PlayerPrefs.HasKey(KEY) ? PlayerPrefs.GetString(KEY) : "en"; }
		set { PlayerPrefs.SetString(KEY, value); }
	}
}

public class TweenScale : MonoBehaviour {
	Vector3 m_from;
	Vector3 m_to;
	float m_duration;
	float m_passed;

	public static TweenScale Begin(GameObject i_go, float i_duration, Vector3 i_scale) {
		TweenScale l_tween = i_go.GetComponent<TweenScale>();
		if (l_tween == null) l_tween = i_go.AddComponent<TweenScale>();
		l_tween.m_from = i_go.transform.localScale;
		l_tween.m_to = i_scale;
		l_tween.m_duration = i_duration;
		l_tween.m_passed = 0;
		l_tween.enabled = true;
		if (i_duration <= 0) l_tween.Update();
		return l_tween;
	}

	void Update() {
		m_passed += Time.deltaTime;
		float l_ratio = m_duration <= 0 ? 1 : Mathf.Clamp01(m_passed / m_duration);
		transform.localScale = Vector3.Lerp(m_from, m_to, l_ratio);
		if (l_ratio >= 1) enabled = false;
	}
}
