using UnityEngine;

namespace Telsalia.Gram.Tower.Framework {
	public class ManagerBase<T> : MonoBehaviour where T : ManagerBase<T> {
		private static T m_instance;

		public static T Instance() {
			if (m_instance == null) {
				GameObject l_container = new GameObject();
				l_container.name = "(singleton) " + typeof(T).ToString();
				DontDestroyOnLoad(l_container);
				m_instance = (T)l_container.AddComponent(typeof(T));
			}
			return m_instance;
		}
	}
}
