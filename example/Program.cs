// The start: `dotnet run --project example [-- TITLE]` plays the game from Splash, reading the
// player's commands from standard input (see Host).
using System;

namespace Example {
	public static class Program {
		public static void Main(string[] args) {
			Host host = new Host(Console.Out);
			host.Start(args.Length > 0 ? args[0] : null);
			host.Run(Console.In);
		}
	}
}
