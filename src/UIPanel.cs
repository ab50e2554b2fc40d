using System.Collections.Generic;
using Telsalia.Gram.Tower.Framework;
using UnityEngine;

/// <summary>
/// Base of the game's panels: one per type, made on first use when the scene holds none, kept across
/// scenes and hidden until opened. Widgets are NGUI components on child GameObjects, stacked top-down.
/// A closed panel is built again in the new language when the language changed since it was built.
/// </summary>
public abstract class UIPanel<T> : MonoBehaviour where T : UIPanel<T> {

	private const float ROW_HEIGHT = 40f;

	private static T s_instance;

	private List<GameObject> m_rows = new List<GameObject>();
	private List<GameObject> m_children = new List<GameObject>();
	private string m_lang;
	private float m_nextY;
	private float m_rowsTop;
	private bool m_built;

	public static T Instance {
		get {
			if (s_instance == null) {
				foreach (GameObject l_found in Engine.Objects) {
					T l_panel = l_found.GetComponent<T>();
					if (l_panel != null) {
						s_instance = l_panel;
						break;
					}
				}
			}
			if (s_instance == null) {
				GameObject l_go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(l_go);
				s_instance = l_go.AddComponent<T>();
				s_instance.EnsureBuilt();
				l_go.SetActive(false);
			}
			if (!s_instance.IsOpen() && s_instance.m_built && s_instance.m_lang != language()) {
				s_instance.Rebuild();
			}
			return s_instance;
		}
	}

	protected void Awake() {
		EnsureBuilt();
	}

	/// <summary>Adds the widgets that do not change between openings.</summary>
	protected virtual void Build() {
	}

	private void EnsureBuilt() {
		if (m_built) {
			return;
		}
		m_built = true;
		m_lang = language();
		Build();
	}

	/// <summary>Removes every widget and builds the panel again (texts in the current language).</summary>
	protected void Rebuild() {
		foreach (GameObject l_child in m_children) {
			remove(l_child);
		}
		m_children.Clear();
		m_rows.Clear();
		m_nextY = 0f;
		m_built = false;
		EnsureBuilt();
	}

	private static string language() {
		return ManagerBase<Settings>.Instance().GetLanguage();
	}

	public void Open() {
		EnsureBuilt();
		gameObject.SetActive(true);
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
	}

	public bool IsOpen() {
		return gameObject.activeSelf;
	}

	protected static string Text(string i_key) {
		return LocalizationMan.Instance().GetValue(i_key);
	}

	protected static string Text(string i_key, string i_arg) {
		return LocalizationMan.Instance().GetValue(i_key, i_arg);
	}

	protected static string Text(string i_key, List<string> i_args) {
		return LocalizationMan.Instance().GetValue(i_key, i_args);
	}

	protected GameObject AddRow(string i_name) {
		if (m_rows.Count == 0) {
			m_rowsTop = m_nextY;
		}
		GameObject l_row = AddChild(gameObject, i_name);
		m_rows.Add(l_row);
		return l_row;
	}

	protected void ClearRows() {
		foreach (GameObject l_row in m_rows) {
			m_children.Remove(l_row);
			remove(l_row);
		}
		if (m_rows.Count > 0) {
			m_nextY = m_rowsTop;
		}
		m_rows.Clear();
	}

	private static void remove(GameObject i_go) {
		i_go.SetActive(false);
		i_go.transform.parent = null;
		Destroy(i_go);
	}

	protected UILabel AddLabel(string i_name, string i_text) {
		return AddLabel(gameObject, i_name, i_text);
	}

	protected UILabel AddLabel(GameObject i_parent, string i_name, string i_text) {
		UILabel l_label = AddChild(i_parent, i_name).AddComponent<UILabel>();
		l_label.text = i_text;
		return l_label;
	}

	protected UIButton AddButton(string i_name, string i_caption, EventDelegate.Callback i_onClick) {
		return AddButton(gameObject, i_name, i_caption, i_onClick);
	}

	protected UIButton AddButton(GameObject i_parent, string i_name, string i_caption, EventDelegate.Callback i_onClick) {
		GameObject l_go = AddChild(i_parent, i_name);
		l_go.AddComponent<UILabel>().text = i_caption;
		UIButton l_button = l_go.AddComponent<UIButton>();
		if (i_onClick != null) {
			EventDelegate.Add(l_button.onClick, i_onClick);
		}
		return l_button;
	}

	protected UIInput AddInput(string i_name) {
		return AddChild(gameObject, i_name).AddComponent<UIInput>();
	}

	private GameObject AddChild(GameObject i_parent, string i_name) {
		GameObject l_go = new GameObject(i_name);
		l_go.transform.parent = i_parent.transform;
		if (i_parent == gameObject) {
			m_children.Add(l_go);
			l_go.transform.localPosition = new Vector3(0f, m_nextY, 0f);
			m_nextY -= ROW_HEIGHT;
		}
		return l_go;
	}
}
