using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class UserDO {
		public string m_id;
		public ProfileDO m_profile = new ProfileDO();
		public List<CardDO> m_cards = new List<CardDO>();
		/// <summary>
		/// Card ids from m_cards; Rules checks ownership on set and blocks disenchanting these.
		/// </summary>
		public List<string> m_activeDeck = new List<string>();
		public ResourceDO m_resources = new ResourceDO();
		public Dictionary<string, CraftingFloorDO> m_crafting = new Dictionary<string, CraftingFloorDO>();
		public RankingDO m_ranking = new RankingDO();
		public long m_money;
		public DeckDO[] m_decks = new DeckDO[0];
		public int m_float;
		public int FloorSelected = -1;
	}
}
