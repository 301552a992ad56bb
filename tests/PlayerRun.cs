using System;
using System.Diagnostics;
using System.IO;

namespace PriveLio.Tests
{
	/// Starts the built Player as its own process (fresh statics), types the commands and returns what it printed.
	public sealed class PlayerRun
	{
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "privelio-test-" + Guid.NewGuid().ToString("N"));

		/// Extra Player arguments, e.g. "--test-screen".
		public string Args = "";

		/// Extra environment variables for the Player, e.g. PRIVELIO_OFFLINE=1.
		public readonly System.Collections.Generic.Dictionary<string, string> Env = new System.Collections.Generic.Dictionary<string, string>();

		public PlayerRun(){
			Directory.CreateDirectory(DataDir);
		}

		public string Run(params string[] commands){
			var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + Args){
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory
			};
			psi.Environment["PRIVELIO_DATA"] = DataDir;
			foreach (var e in Env) psi.Environment[e.Key] = e.Value;
			using (var p = Process.Start(psi)){
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEndAsync();
				foreach (var c in commands) p.StandardInput.WriteLine(c);
				p.StandardInput.Close();
				if (!p.WaitForExit(120000)){ p.Kill(true); throw new TimeoutException(output.Result); }
				return output.Result + err.Result;
			}
		}

		public string File(string name){
			return System.IO.File.ReadAllText(Path.Combine(DataDir, name));
		}
	}
}
