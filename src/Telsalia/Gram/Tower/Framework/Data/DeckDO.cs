using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class DeckDO {
		public List<string> m_cards = new List<string>();
		public int m_population;

		/// <summary>
		/// Call after changing m_cards; Exists reads only m_population.
		/// </summary>
		public void SetPopulation() {
			m_population = m_cards == null ? 0 : m_cards.Count;
		}

		public bool Exists() {
			return m_population > 0;
		}
	}
}
