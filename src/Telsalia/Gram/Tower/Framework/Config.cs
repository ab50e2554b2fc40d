/*
 * Holds the client's server, protocol, analytics, store and debug settings; Server reads
 * HEARTBEAT_TIMER and SOCKET_CONNECTION_TIMEOUT here as millisecond limits for its stopwatches.
 */
using System;

namespace Telsalia.Gram.Tower.Framework
{
	/// <summary>
	/// Being abstract with only static members, it cannot be instantiated directly and is read as
	/// Config.NAME.
	/// </summary>
	public abstract class Config
	{
		//We want to develop locally sometime. Used only for debugging
		public const bool ADJUST_SANDBOX = false;

		//remote server setup
		public static readonly String GAMESERVER = Environment.GetEnvironmentVariable("GAMESERVER") ?? "game-server.example";
		/// <summary>
		/// The environment variable is read once, when the class is first used, and the fallback
		/// host applies only when the variable is unset.
		/// </summary>
		public static readonly String ANALYTICS_HOST = Environment.GetEnvironmentVariable("ANALYTICS_HOST") ?? "analytics-server.example";
		public static readonly string APPLICATION_STORE_ID = "YOUR_APP_STORE_ID";
		public static readonly string APPLICATION_STORE_BUNDLEID = "YOUR_BUNDLE_ID";
		
		// Time between heartbeats
		public static readonly long HEARTBEAT_TIMER = 45000L;

		// Protocol
		public static readonly int VERSION = 4;
		public static readonly int ANALYTICS_PORT = 5080;
		public static readonly int ANALYTICS_HEARTBEAT = 30000;
		public static readonly int ANALYTICS_RETRY_AFTER = 30000;
		public static readonly int PORT = 5050;
		public static readonly String ENCRYPTIONKEY = "YOUR_ENCRYPTION_KEY";
		public static readonly byte[] ENCRYPTIONIV = {0x00, 0x00, 0x00, 0x00,0x00, 0x00, 0x00, 0x00,0x00, 0x00, 0x00, 0x00,0x00, 0x00, 0x00, 0x00};
		public static readonly bool REQLOG = true;

		// Connection Settings
		public static readonly long SOCKET_CONNECTION_TIMEOUT = 6000L;

		public static readonly int SOCKET_READ_TIMEOUT = 2700000; 
		public static readonly int SOCKET_WRITE_TIMEOUT = 3000;
		/// <summary>
		/// Readonly fixes only the array reference; its elements can still be reassigned at
		/// runtime.
		/// </summary>
		public static readonly String[] STORE_PRODUCT_IDS = new String[] { "salt_40", "salt_110", "salt_450", "salt_1250","salt_2700" };
		
		// Debug Settings
		public static readonly bool VERBOSE = false;

		// Payment Soitions
		public static readonly string GOOGLE_PLAY_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	}
}
