using UnityEngine;

/*****************************************
 * Message Model
 *****************************************/
namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib {
	/// <summary>
	/// Values are implicit: FORCE_ONLINE 0, OFFLINE_ENABLED 1, SKIP_IF_OFLINE 2. Reordering changes
	/// them.
	/// </summary>
	public enum EnumRequestPolicy{
		/**
		 * Force NW connection.
		 */
		FORCE_ONLINE,
		
		/**
		 * If connection failed then get offline instead.
		 */
		OFFLINE_ENABLED,
		
		/**
		 * If not connectable from begin then skip NW connection.
		 */
		SKIP_IF_OFLINE,
		
	}
}
