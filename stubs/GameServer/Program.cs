// Stand-in for the game's server process: starts the loopback server on Config.PORT (analytics on ANALYTICS_PORT) and
// runs until the process is stopped.
using System.Threading;
using Telsalia.Gram.Tower.Framework;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] i_args)
		{
			GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
