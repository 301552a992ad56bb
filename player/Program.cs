using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PriveLioPlayer {
	/// <summary>
	/// The host: stands in for Unity loading the game's one scene and feeding it input. Builds the
	/// scene, then runs frames as the commands on standard input ask (see Commands), echoing each
	/// as "> command". Ends on "quit", at the end of input or when the game quits.
	/// Argument --test-screen adds the developer screen (PlatformTest, driven by "gui LABEL").
	/// </summary>
	static class Program {
		static int Main(string[] args){
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
			UnityEngine.Random.seed = 1;
			SceneBuilder.Build(args.Contains("--test-screen"));
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null){
				line = line.Trim();
				if (line.Length == 0 || line[0] == '#') continue;
				Console.WriteLine("> " + line);
				try {
					if (!Commands.Run(line)) break;
				} catch (FormatException e) {
					Console.WriteLine("bad command: " + e.Message);
				} catch (ArgumentException e) {
					Console.WriteLine("bad command: " + e.Message);
				}
			}
			if (EngineHost.QuitRequested) Console.WriteLine("(the game quit)");
			return 0;
		}
	}
}
