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

		/// Changes the shipped level data the Player loads (it runs from a copy with the changed data).
		public Action<Data.Root> LevelData;

		public PlayerRun(){
			Directory.CreateDirectory(DataDir);
		}

		string PlayerDir(){
			if (LevelData == null) return AppContext.BaseDirectory;
			string dir = DataDir + "-player";
			if (!Directory.Exists(dir)){
				foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories)){
					var to = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, f));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					System.IO.File.Copy(f, to);
				}
				string bytes = Path.Combine(dir, "Resources", "Data", "puzzle.bytes");
				var root = (Data.Root)new DataBuilder().Deserialize(new MemoryStream(System.IO.File.ReadAllBytes(bytes)), null, typeof(Data.Root));
				LevelData(root);
				using (var s = System.IO.File.Create(bytes)) new DataBuilder().Serialize(s, root);
			}
			return dir;
		}

		public string Run(params string[] commands){
			string dir = PlayerDir();
			var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "Player.dll") + "\" " + Args){
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
				WorkingDirectory = dir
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
