// Stand-in for the game's server process: starts the loopback server on Config.PORT (analytics on ANALYTICS_PORT) and
// runs until the process is stopped. Typed `stop` and `start` take it off the network and back, keeping its users.
using System;
using System.Threading;
using Telsalia.Gram.Tower.Framework;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] i_args)
		{
			GameServer l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
			string l_line;
			while ((l_line = Console.ReadLine()) != null)
			{
				if (l_line.Trim() == "stop" && l_server != null)
				{
					l_server.Stop();
					l_server = null;
					Console.WriteLine("[server] stopped");
				}
				else if (l_line.Trim() == "start" && l_server == null)
				{
					l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
				}
			}
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
