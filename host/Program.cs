using System;
using System.Collections.Concurrent;
using System.Threading;

/// <summary>
/// Starts the game at scene 0 and runs the frame loop in real time; typed lines from standard input run between frames.
/// </summary>
static class Program {

	static void Main() {
		ConcurrentQueue<string> l_lines = new ConcurrentQueue<string>();
		bool l_ended = false;
		Thread l_reader = new Thread(() => {
			string l_line;
			while ((l_line = Console.ReadLine()) != null) {
				l_lines.Enqueue(l_line);
			}
			l_ended = true;
		});
		l_reader.IsBackground = true;
		GameHost.Boot();
		l_reader.Start();
		while (true) {
			bool l_last = l_ended;
			string l_command;
			while (l_lines.TryDequeue(out l_command)) {
				if (l_command.Trim() == "quit") {
					l_last = true;
					break;
				}
				string l_answer = GameHost.Do(l_command);
				if (l_answer.Length > 0) {
					Console.WriteLine(l_answer);
				}
			}
			if (l_last) {
				break;
			}
			GameHost.Step();
		}
		GameHost.Quit();
		Console.Out.Flush();
		Environment.Exit(0);
	}
}
