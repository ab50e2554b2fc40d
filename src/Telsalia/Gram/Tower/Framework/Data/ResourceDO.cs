using System.Collections.Generic;

namespace Telsalia.Gram.Tower.Framework.Data {
	public class ResourceDO {
		/// <summary>
		/// Keyed by resource type, e.g. SALT or a card type; AddResources refuses to go below zero.
		/// </summary>
		public Dictionary<string, long> m_resourceMap = new Dictionary<string, long>();
	}
}
