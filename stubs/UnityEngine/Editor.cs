// Stand-in for the Unity editor (namespace UnityEditor): EditorWindow, MenuItem and EditorUtility.DisplayDialog.
using System;
using System.Collections.Generic;

namespace UnityEditor {
	public class EditorWindow : UnityEngine.Object {
		static readonly Dictionary<Type, EditorWindow> s_open = new Dictionary<Type, EditorWindow>();

		protected EditorWindow() { s_open[GetType()] = this; }

		public static EditorWindow GetWindow(Type t, bool utility, string title) {
			if (!s_open.TryGetValue(t, out EditorWindow l_w)) l_w = (EditorWindow)Activator.CreateInstance(t, true);
			l_w.name = title;
			return l_w;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MenuItem : Attribute {
		public string menuItem;
		public MenuItem(string itemName, bool isValidateFunction = false, int priority = 0) { menuItem = itemName; }
	}

	public static class EditorUtility {
		/// <summary>
		/// Always returns true here; Unity returns the user's choice.
		/// </summary>
		public static bool DisplayDialog(string title, string message, string ok, string cancel = null) {
			Console.WriteLine("[dialog] " + title + ": " + message);
			return true;
		}
	}
}
