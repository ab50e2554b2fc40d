// Stand-in for the game's server process: starts the loopback server on Config.PORT (analytics on ANALYTICS_PORT) and
// runs until stdin closes (never when stdin is /dev/null) or the process is killed.
using System;
using System.IO;
using System.Threading;
using Telsalia.Gram.Tower.Framework;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] i_args)
		{
			GameServer l_server = GameServer.Start(Config.PORT, Config.ANALYTICS_PORT);
			if (new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null")
			{
				Thread.Sleep(Timeout.Infinite);
			}
			while (Console.In.ReadLine() != null)
			{
			}
			l_server.Stop();
		}
	}
}
