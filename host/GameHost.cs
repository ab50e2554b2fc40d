using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The example host: boots the game on the engine stand-in, runs frames in real time and carries out typed commands.
/// </summary>
public static class GameHost {

	/// <summary>
	/// Target frame length: 1/30 s, about 33 ms.
	/// </summary>
	const double FRAME = 1.0 / 30.0;
	const int DRAG_STEPS = 10;

	static readonly Stopwatch s_clock = Stopwatch.StartNew();
	static double s_last;

	public static void Boot() {
		Engine.Reset();
		Scenes.Register();
		Prefabs.Register();
		Engine.LoadScene(LoadSceneManager.INIT);
		// Taken after the first scene loads, so boot time is not counted against the first frame's
		// wait.
		s_last = s_clock.Elapsed.TotalSeconds;
	}

	public static void Run(float i_seconds) {
		double l_end = s_clock.Elapsed.TotalSeconds + i_seconds;
		// Do-while, so a zero or negative duration still runs one frame.
		do {
			Step();
		} while (s_clock.Elapsed.TotalSeconds < l_end);
	}

	/// <summary>One frame, waiting first so frames come at about 30 per second.</summary>
	public static void Step() {
		// Measured from the previous frame's start, so time spent running commands between frames
		// counts toward the wait.
		double l_wait = s_last + FRAME - s_clock.Elapsed.TotalSeconds;
		if (l_wait > 0) {
			Thread.Sleep(TimeSpan.FromSeconds(l_wait));
		}
		double l_now = s_clock.Elapsed.TotalSeconds;
		// Capped at 0.1 s, so a long stall advances the game by at most 0.1 s in one frame. A 0.5
		// s pause between frames still gives a delta of 0.1.
		float l_delta = (float)Math.Min(l_now - s_last, 0.1);
		s_last = l_now;
		// A failing frame is logged and the loop carries on with the next one.
		try {
			Engine.Frame(l_delta);
		} catch (Exception e) {
			Console.WriteLine("[error] " + e);
		}
	}

	public static string Do(string i_command) {
		try {
			return Command(i_command);
		} catch (Exception e) {
			// Reflection calls from the menu command wrap their exception, so the inner one is
			// shown instead.
			return "[error] " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
		}
	}

	static string Command(string i_command) {
		string l_line = i_command.Trim();
		// Split at the first space only: "drag a b" gives verb "drag" and argument "a b".
		int l_space = l_line.IndexOf(' ');
		string l_verb = l_space < 0 ? l_line : l_line.Substring(0, l_space);
		string l_arg = l_space < 0 ? "" : l_line.Substring(l_space + 1).Trim();
		switch (l_verb) {
			case "": return "";
			case "screen": return ShowScreen();
			case "click": return Click(l_arg);
			case "tap": return Tap(l_arg);
			case "drag": return Drag(l_arg);
			case "type": return TypeText(l_arg);
			case "wait":
				// Invariant culture, so "0.5" parses the same on every machine. A bad number
				// throws, and Do reports it.
				Run(float.Parse(l_arg, CultureInfo.InvariantCulture));
				return "waited " + l_arg + " s";
			case "menu": return Menu(l_arg);
			case "quit":
				Quit();
				return "bye";
		}
		return "unknown command: " + l_verb + " (screen, click, tap, drag, type, wait, menu, quit)";
	}

	public static void Quit() {
		Engine.Broadcast("OnApplicationQuit");
	}

	static string ShowScreen() {
		StringBuilder l_out = new StringBuilder();
		int l_scene = Engine.SceneIndex;
		l_out.Append("scene " + l_scene + " " + (l_scene >= 0 && l_scene < Scenes.NAMES.Length ? Scenes.NAMES[l_scene] : "-"));
		l_out.Append(" (screen " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + ")\n");
		List<GameObject> l_roots = new List<GameObject>();
		Dictionary<GameObject, List<string>> l_texts = new Dictionary<GameObject, List<string>>();
		// Iterates a copy, so the object list can change without breaking the loop.
		foreach (GameObject l_go in Engine.Objects.ToArray()) {
			string l_text = Shown(l_go);
			if (l_text == null) {
				continue;
			}
			// Lines are grouped under each object's root, and roots keep the order they were first
			// seen.
			GameObject l_root = l_go.transform.root.gameObject;
			if (!l_texts.ContainsKey(l_root)) {
				l_roots.Add(l_root);
				l_texts[l_root] = new List<string>();
			}
			l_texts[l_root].Add(l_text);
		}
		foreach (GameObject l_root in l_roots) {
			l_out.Append(NameOf(l_root) + ": " + string.Join(" | ", l_texts[l_root]) + "\n");
		}
		if (Engine.GuiButtons.Count > 0) {
			l_out.Append("gui: " + string.Join(" ", Engine.GuiButtons.Select(l => "[" + l + "]")) + "\n");
		}
		if (l_scene == LoadSceneManager.BATTLE && Battle.instance != null) {
			l_out.Append("battle: " + Battle.instance.state + ", dice:");
			foreach (Dice l_dice in Engine.Objects.Select(l => l.GetComponent<Dice>()).Where(l => l != null).OrderBy(l => l.name)) {
				l_out.Append(" " + l_dice.name + "=" + l_dice.getColor() + (l_dice.isFrozen() ? "(frozen)" : "") + (l_dice.isRolling() ? "(rolling)" : ""));
			}
			l_out.Append("\n");
		}
		return l_out.ToString().TrimEnd('\n');
	}

	/// <summary>What an active object shows: a label's text ([caption] on buttons), an input's value, a popup list.</summary>
	static string Shown(GameObject i_go) {
		// An object with zero x scale counts as hidden even when active.
		if (i_go == null || !i_go.activeInHierarchy || i_go.transform.lossyScale.x == 0f) {
			return null;
		}
		UIPopupList l_popup = i_go.GetComponent<UIPopupList>();
		if (l_popup != null) {
			return "popup " + i_go.name + ": " + l_popup.value + " {" + string.Join(", ", l_popup.items) + "}";
		}
		UIInput l_input = i_go.GetComponent<UIInput>();
		if (l_input != null) {
			return "<input " + i_go.name + ": " + l_input.value + ">";
		}
		UILabel l_label = i_go.GetComponent<UILabel>();
		if (l_label == null || string.IsNullOrEmpty(l_label.text)) {
			return null;
		}
		string l_text = l_label.text.Replace("\n", " / ");
		Transform l_parent = i_go.transform.parent;
		// A caption counts as a button when the button sits on the label itself or on its direct
		// parent.
		if (i_go.GetComponent<UIButton>() != null || (l_parent != null && l_parent.GetComponent<UIButton>() != null)) {
			return "[" + l_text + "]";
		}
		Slot l_slot = l_parent != null ? l_parent.GetComponent<Slot>() : null;
		if (l_slot != null && l_slot.GetDice() != null) {
			return l_text + " (" + string.Join(" ", l_slot.GetDice()) + ")";
		}
		return l_text;
	}

	static string NameOf(GameObject i_go) {
		if (Battle.instance != null) {
			// Assumes both card arrays have at least three entries whenever they are non-null.
			for (int i = 0; i < 3; i++) {
				Card[] l_home = Battle.instance.getHomeCards();
				Card[] l_away = Battle.instance.getVisitorCards();
				if (l_home != null && l_home[i] != null && l_home[i].gameObject == i_go) {
					return "home" + (i + 1);
				}
				if (l_away != null && l_away[i] != null && l_away[i].gameObject == i_go) {
					return "away" + (i + 1);
				}
			}
		}
		return i_go.name;
	}

	/// <summary>An active object by name: home1-3 and away1-3 are the battle's cards; else the exact name, else a part of it.</summary>
	static GameObject Find(string i_name) {
		GameObject[] l_live = Engine.Objects.Where(l => l != null && l.activeInHierarchy).ToArray();
		// An exact match on the shown name comes first, so "home1" finds the card. Only then is a
		// part of the raw name tried, and the first object in list order wins.
		GameObject l_found = l_live.FirstOrDefault(l => string.Equals(NameOf(l), i_name, StringComparison.OrdinalIgnoreCase));
		if (l_found == null) {
			l_found = l_live.FirstOrDefault(l => l.name.IndexOf(i_name, StringComparison.OrdinalIgnoreCase) >= 0);
		}
		return l_found;
	}

	/// <summary>"x,y" screen pixels, or the screen point over an object's collider.</summary>
	static Vector3? Point(string i_text) {
		string[] l_parts = i_text.Split(',');
		float l_x, l_y;
		// Both halves must parse, otherwise the whole text is looked up as an object name.
		if (l_parts.Length == 2 && float.TryParse(l_parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out l_x)
				&& float.TryParse(l_parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out l_y)) {
			return new Vector3(l_x, l_y, 0f);
		}
		GameObject l_go = Find(i_text);
		if (l_go == null || Camera.main == null) {
			return null;
		}
		BoxCollider l_box = l_go.GetComponent<BoxCollider>();
		// Aims at the collider's centre in world space, not the pivot, when the object has a box.
		Vector3 l_world = l_box != null ? l_go.transform.TransformPoint(l_box.center) : l_go.transform.position;
		Vector3 l_screen = Camera.main.WorldToScreenPoint(l_world);
		return new Vector3(l_screen.x, l_screen.y, 0f);
	}

	/// <summary>
	/// Holds one mouse state for the given number of frames.
	/// </summary>
	static void Mouse(Vector3 i_point, bool i_held, int i_frames) {
		Input.SetMouse(i_point, i_held);
		for (int i = 0; i < i_frames; i++) {
			Step();
		}
	}

	static string Tap(string i_name) {
		Vector3? l_point = Point(i_name);
		if (l_point == null) {
			return "no object " + i_name;
		}
		// One frame to place the pointer, two pressed, two released. The press and the release
		// therefore land in separate frames.
		Mouse(l_point.Value, false, 1);
		Mouse(l_point.Value, true, 2);
		Mouse(l_point.Value, false, 2);
		return "tapped " + i_name + " at " + Show(l_point.Value);
	}

	static string Drag(string i_args) {
		// Split on spaces, so an object name that contains a space cannot be dragged.
		string[] l_ends = i_args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (l_ends.Length != 2) {
			return "usage: drag <from> <to> (object names or x,y)";
		}
		Vector3? l_from = Point(l_ends[0]);
		Vector3? l_to = Point(l_ends[1]);
		if (l_from == null || l_to == null) {
			return "no object " + (l_from == null ? l_ends[0] : l_ends[1]);
		}
		Mouse(l_from.Value, false, 1);
		Mouse(l_from.Value, true, 2);
		// Starts at 1, so the first move is already a tenth of the way. At i = 10 the point equals
		// the end.
		for (int i = 1; i <= DRAG_STEPS; i++) {
			Mouse(Vector3.Lerp(l_from.Value, l_to.Value, (float)i / DRAG_STEPS), true, 1);
		}
		// Held still at the end before release, so the drop lands on a settled position.
		Mouse(l_to.Value, true, 4);
		Mouse(l_to.Value, false, 2);
		return "dragged " + Show(l_from.Value) + " -> " + Show(l_to.Value);
	}

	static string Show(Vector3 i_point) {
		return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", i_point.x, i_point.y);
	}

	static string Click(string i_text) {
		List<KeyValuePair<UIButton, string>> l_buttons = new List<KeyValuePair<UIButton, string>>();
		foreach (GameObject l_go in Engine.Objects.ToArray()) {
			UIButton l_button = l_go != null && l_go.activeInHierarchy ? l_go.GetComponent<UIButton>() : null;
			if (l_button != null) {
				UILabel l_caption = l_go.GetComponent<UILabel>() ?? l_go.GetComponentInChildren<UILabel>();
				l_buttons.Add(new KeyValuePair<UIButton, string>(l_button, l_caption != null ? l_caption.text ?? "" : ""));
			}
		}
		// An exact caption wins over a partial caption or name match. Within each kind the last
		// match wins. An empty default pair has a null Key, so ?? falls through to the next
		// lookup.
		UIButton l_found = l_buttons.LastOrDefault(l => string.Equals(l.Value, i_text, StringComparison.OrdinalIgnoreCase)).Key
			?? l_buttons.LastOrDefault(l => l.Value.IndexOf(i_text, StringComparison.OrdinalIgnoreCase) >= 0
				|| l.Key.name.IndexOf(i_text, StringComparison.OrdinalIgnoreCase) >= 0).Key;
		if (l_found != null) {
			if (!l_found.isEnabled) {
				return "button " + l_found.name + " is disabled";
			}
			// Invoked directly rather than through the mouse, then one frame runs so the result
			// shows.
			l_found.OnClick();
			Step();
			return "clicked " + l_found.name;
		}
		// Only reached when no UI button matched. Here the first match wins, not the last.
		string l_gui = Engine.GuiButtons.FirstOrDefault(l => string.Equals(l, i_text, StringComparison.OrdinalIgnoreCase))
			?? Engine.GuiButtons.FirstOrDefault(l => l.IndexOf(i_text, StringComparison.OrdinalIgnoreCase) >= 0);
		if (l_gui != null) {
			Engine.GuiClick = l_gui;
			Step();
			Step();
			return "clicked GUI " + l_gui;
		}
		return "no button " + i_text;
	}

	static string TypeText(string i_text) {
		// The last active input in list order gets the text.
		UIInput l_input = Engine.Objects.ToArray().Where(l => l != null && l.activeInHierarchy)
			.Select(l => l.GetComponent<UIInput>()).LastOrDefault(l => l != null);
		if (l_input == null) {
			return "no input";
		}
		l_input.value = i_text;
		l_input.Submit();
		Step();
		return "typed into " + l_input.name;
	}

	static string Menu(string i_path) {
		foreach (Assembly l_assembly in AppDomain.CurrentDomain.GetAssemblies()) {
			Type[] l_types;
			try {
				// If some types fail to load, the ones that did load are still searched.
				l_types = l_assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				l_types = e.Types.Where(l => l != null).ToArray();
			}
			foreach (Type l_type in l_types) {
				foreach (MethodInfo l_method in l_type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					foreach (CustomAttributeData l_attribute in l_method.CustomAttributes) {
						// Matched by attribute name, so no editor assembly needs to be referenced.
						// The path must match exactly, including case.
						if (l_attribute.AttributeType.Name == "MenuItem" && l_attribute.ConstructorArguments.Count > 0
								&& i_path.Equals(l_attribute.ConstructorArguments[0].Value as string)) {
							l_method.Invoke(null, null);
							Step();
							return "ran menu " + i_path;
						}
					}
				}
			}
		}
		return "no menu item " + i_path;
	}
}
