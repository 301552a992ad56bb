/*
 * Checks the level data and the saved records in two ways. Most tests drive the Player through
 * PlayerRun command scripts, and two Run calls on one PlayerRun share its data folder, so the
 * second call acts as a restart. The other tests call DataBuilder, Package.SyncStatistics,
 * TableRecord and TimeAttackRecords.Normalize directly. The shipped level bytes are read once and
 * shared by every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Data;
using Newtonsoft.Json;
using Xunit;

namespace PriveLio.Tests
{
	/// The level data and the saved records: through the Player, and TableRecord's rules in this process.
	public class DataRecordsTests
	{
		/// <summary>
		/// Read once from the test output folder. The round-trip test compares against these exact
		/// bytes, and SolveStarter1 reads them while static fields are being initialised.
		/// </summary>
		static readonly byte[] shipped = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "puzzle.bytes"));

		/// <summary>
		/// Each call deserialises a new Root, so no two tests share one loaded object graph.
		/// </summary>
		static Root Load(byte[] bytes){
			return (Root)new DataBuilder().Deserialize(new MemoryStream(bytes), null, typeof(Root));
		}

		/// The Player commands that draw every flow of the shipped Starter level 1.
		static IEnumerable<string> SolveStarter1(){
			// The first level of the first package is taken as Starter level 1; the scripts below
			// open it by the names Package_Starter and Level_1.
			var level = Load(shipped).packageTables.packages[0].levelTables.levels[0];
			foreach (var flow in level.flows){
				// DeCompress gives the flow's path as points, and each point becomes a Player cell
				// name: point (2,3) gives "Cell_2_3".
				var cells = level.DeCompress(flow).Select(p => "Cell_" + p.X + "_" + p.Y).ToList();
				// Each flow is one stroke: press on its first cell, drag through the rest in
				// order, release on its last.
				yield return "down " + cells[0];
				foreach (var c in cells.Skip(1)) yield return "drag " + c;
				yield return "up " + cells.Last();
			}
		}

		static readonly string[] playStarter1AndTimeAttack = new[]{ "wait 3", "click TimeAttack", "click btnBoardSize", "click 6x6",
			"click Row_1", "wait 62", "key Escape", "key Escape", "click PlayGame", "click Package_Starter", "click Level_1" }
			.Concat(SolveStarter1()).Concat(new[]{ "wait 1" }).ToArray();
		/// <summary>
		/// Prints the package list, the Starter level list and the time attack screen, then leaves
		/// by Escape. It is reused after each restart.
		/// </summary>
		static readonly string[] showProgress = { "click PlayGame", "show", "click Package_Starter", "show", "key Escape", "key Escape",
			"click TimeAttack", "show", "key Escape" };

		/// <summary>
		/// The first Run plays, turns sound and labels off, and quits. The second Run starts from
		/// the same data folder and must show all of it again.
		/// </summary>
		[Fact]
		public void OptionsAndProgressComeBackAfterARestart(){
			var run = new PlayerRun();
			run.Run(playStarter1AndTimeAttack.Concat(new[]{ "key Escape", "key Escape", "key Escape",
				"click Setting", "click soundOff", "click labelOff", "quit" }).ToArray());
			var output = run.Run(new[]{ "wait 3" }.Concat(showProgress).Concat(new[]{ "click Setting", "show" }).ToArray());
			// One level cleared of forty gives "1 / 40". Level 2 is unlocked and shows its number,
			// and level 3 is still locked.
			Assert.Contains("Package_Starter/score \"1 / 40\"", output);
			Assert.Contains("Level_1/icon [icon_star]", output);
			Assert.Contains("Level_2/textLevel \"2\"", output);
			Assert.Contains("Level_3/locked [icon_lock]", output);
			Assert.Contains("btnBoardSize/textSize \"6x6\"", output);
			Assert.Contains("Row_1/textRecord \"0 clear\"", output);
			// With sound and labels set to Off before quitting, both On labels come back gray
			// after the restart.
			Assert.Contains("soundOn/txt \"On\" gray", output);
			Assert.Contains("labelOn/txt \"On\" gray", output);
		}

		[Fact]
		public void SettingsResetClearsProgressOnlyWhenAnsweredYes(){
			var run = new PlayerRun();
			var output = run.Run(playStarter1AndTimeAttack.Concat(new[]{ "key Escape", "key Escape", "key Escape",
				"click Setting", "click labelOff", "click Reset", "answer no", "key Escape" }).Concat(showProgress)
				.Concat(new[]{ "click Setting", "click Reset", "answer yes", "quit" }).ToArray());
			// The output echoes each command after "> ". Taking the text after "> answer no"
			// limits the checks to screens printed after the declined reset.
			var afterNo = output.Split("> answer no")[1];
			Assert.Contains("Package_Starter/score \"1 / 40\"", afterNo);
			Assert.Contains("Row_1/textRecord \"0 clear\"", afterNo);

			output = run.Run(new[]{ "wait 3" }.Concat(showProgress).Concat(new[]{ "click Setting", "show" }).ToArray());
			// After the accepted reset, all progress is gone: the score is zero, level 2 is locked
			// again, no star is left, and time attack row 1 has no record.
			Assert.Contains("Package_Starter/score \"0 / 40\"", output);
			Assert.Contains("Level_2/locked [icon_lock]", output);
			Assert.DoesNotContain("icon_star", output);
			Assert.Contains("Row_1/textRecord \"-\"", output);
			// the choices are not progress: board size and options stay
			Assert.Contains("btnBoardSize/textSize \"6x6\"", output);
			Assert.Contains("labelOn/txt \"On\" gray", output);
		}

		[Fact]
		public void OldRecordsMoveIntoTheNewRecordsOnTheFirstStartOnly(){
			var run = new PlayerRun();
			// Both keys seeded below are built from this full path, written with the "//"
			// separator.
			string dir = Path.GetFullPath(run.DataDir);
			// levels: an old encrypted file with its backup; packages under the MD5 key, time attacks under the plain key
			var levels = new LevelRecords();
			levels.list.Add(new LevelRecord{ locked = false, best = 5 });
			levels.list.Add(new LevelRecord{ locked = false, best = 9 });
			levels.list.Add(new LevelRecord{ locked = false, best = 0 });
			levels.list.Add(new LevelRecord{ locked = true, best = 7 });
			// Saved with the fourth argument true, which in the encryption test gives an encrypted
			// file and an identical .bak.
			Assert.True(TableRecord.SaveRecord(dir + "//Starter_records.xml", levels, true, true, false));
			var packages = new PackageRecords();
			packages.list.Add(new PackageRecord{ name = "Starter", countClear = 2, countPerfect = 1, scoreCurrent = 2, perfect = true });
			packages.list.Add(new PackageRecord{ name = "all_packages", countClear = 4 });
			var times = new TimeAttackRecords();
			times.list.Add(new TimeAttackRecord{ name = "5x5_1", count = 3 });
			times.list.Add(new TimeAttackRecord{ name = "5x5_2", count = 0 });
			times.list.Add(new TimeAttackRecord{ name = "5x5_3", count = 2 });
			// The Player keeps PlayerPrefs in playerprefs.json in its data folder, so writing the
			// file directly seeds them.
			File.WriteAllText(Path.Combine(dir, "playerprefs.json"), JsonConvert.SerializeObject(new Dictionary<string, string>{
				{ TableRecord.MD5(dir + "//package_records.xml"), Xml(packages) }, { "//time_5x5_records.xml", Xml(times) } }));

			// This first start has to read the old records and write them into the new format.
			var output = run.Run(new[]{ "wait 3" }.Concat(showProgress).Concat(new[]{ "quit" }).ToArray());
			var prefs = JsonConvert.DeserializeObject<Dictionary<string, object>>(run.File("playerprefs.json"));
			// The old Starter record reappears under the key pkg_Starter: perfect true becomes
			// isPerfect true, and isClear is written as false.
			Assert.Contains("<countPerfect>1</countPerfect><scoreCurrent>2</scoreCurrent><isClear>false</isClear><isPerfect>true</isPerfect>",
				(string)prefs["pkg_Starter"]);
			// The old all_packages record is not carried into a pkg_ key.
			Assert.False(prefs.ContainsKey("pkg_all_packages"));
			Assert.Contains("Package_Starter/score \"2 / 40\"", output);
			Assert.Contains("Level_1/icon [icon_star]", output);
			Assert.Contains("Level_2/icon [icon_check]", output);
			Assert.Contains("Level_3/textLevel \"3\"", output);
			Assert.Contains("Level_4/locked [icon_lock]", output);
			// The time attack counts 3, 0 and 2 show as "3 clear", "-" and "2 clear".
			Assert.Contains("Row_1/textRecord \"3 clear\"", output);
			Assert.Contains("Row_2/textRecord \"-\"", output);
			Assert.Contains("Row_3/textRecord \"2 clear\"", output);

			// wipe, then start again: the old records stay where they are but are not read again
			run.Run("wait 3", "click Setting", "click Reset", "answer yes", "quit");
			// After the reset, the old records are still present (the .bak checked below), yet
			// nothing of them comes back.
			output = run.Run(new[]{ "wait 3" }.Concat(showProgress).ToArray());
			Assert.Contains("Package_Starter/score \"0 / 40\"", output);
			Assert.Contains("Row_1/textRecord \"-\"", output);
			Assert.True(File.Exists(Path.Combine(dir, "Starter_records.xml.bak")));
		}

		static string Xml<T>(T records){
			var w = new StringWriter();
			new XmlSerializer(typeof(T)).Serialize(w, records);
			return w.ToString();
		}

		/// <summary>
		/// Serialize of a deserialised Root has to reproduce the shipped file exactly. A change to
		/// the data classes or DataBuilder that alters field order or encoding breaks this test.
		/// </summary>
		[Fact]
		public void DataBuilderWritesTheShippedDataBackByteForByte(){
			var written = new MemoryStream();
			new DataBuilder().Serialize(written, Load(shipped));
			Assert.Equal(shipped, written.ToArray());
		}

		[Fact]
		public void EveryShippedLevelIsFilledByItsSolution(){
			var tables = Load(shipped).packageTables;
			// Covers packages and trial packages; a package whose level list is null is skipped.
			foreach (var level in tables.packages.Concat(tables.trialPackages).Where(p => p.levelTables.levels != null).SelectMany(p => p.levelTables.levels)){
				// Cell indices are y * width + x: on a 5-wide board, point (2,3) is cell 17.
				// Indices are collected with repeats, so a cell visited twice appears twice.
				var cells = level.flows.SelectMany(f => level.DeCompress(f)).Select(p => p.Y * level.width + p.X).ToList();
				// every cell once, blocks never, bridges, crosses, bends and dots shared by two flows twice
				var twice = new[]{ level.bridge, level.cross, level.bend }.Where(a => a != null).SelectMany(a => a).Select(b => (int)b)
					.Concat(level.flows.SelectMany(f => new[]{ f[0], f[f.Length - 1] }).GroupBy(b => b).Where(g => g.Count() > 1).Select(g => (int)g.Key));
				// The twice set also holds flow endpoints that two flows share, taken from the
				// first and last bytes of each compressed flow. A level without a block array has
				// no blocked cells.
				var never = (level.block ?? new byte[0]).Select(b => (int)b);
				// Checks every board cell 0..width*height-1. The message names the level key and
				// the cell.
				foreach (int c in Enumerable.Range(0, level.width * level.height))
					Assert.True(cells.Count(x => x == c) == (never.Contains(c) ? 0 : twice.Contains(c) ? 2 : 1), level.key + " cell " + c);
				// GetFillCount has to equal the total number of visits, repeats included.
				Assert.Equal(level.GetFillCount(), cells.Count);
			}
		}

		/// <summary>
		/// Builds one level per best, each with three null flow slots. With three flows, the test
		/// treats best 3 as perfect and best 5 as a clear only.
		/// </summary>
		static Package PackageOf(params int[] bests){
			var p = new Package{ levelTables = new LevelTables() };
			p.levelTables.levels = bests.Select(b => new Level{ flows = new byte[3][], record = new Level.Record{ best = b } }).ToArray();
			return p;
		}

		[Fact]
		public void SyncStatisticsTellsWhenTheCountsChangeAndLeavesTheReportedFlags(){
			var p = PackageOf(0, 0);
			// Page 1 is set first to show that SyncStatistics leaves it alone.
			p.record.page = 1;
			// SyncStatistics returns true only when the counts it computes differ from the stored
			// ones. With no level cleared, nothing changes.
			Assert.False(p.SyncStatistics());
			p.levelTables.levels[0].record.best = 5;
			Assert.True(p.SyncStatistics());
			// One clear gives countClear 1, countPerfect 0 and scoreCurrent 1f, and the page stays
			// 1.
			Assert.Equal(new object[]{ 1, 0, 1f, 1 }, new object[]{ p.record.countClear, p.record.countPerfect, p.record.scoreCurrent, p.record.page });
			Assert.False(p.SyncStatistics());
			// a perfect best with the same clear count still changes the record
			p.levelTables.levels[0].record.best = 3;
			Assert.True(p.SyncStatistics());
			p.levelTables.levels[1].record.best = 2;
			Assert.True(p.SyncStatistics());
			// Both levels are now cleared, yet isClear and isPerfect remain false: SyncStatistics
			// does not set them.
			Assert.False(p.record.isClear || p.record.isPerfect);
			p.record.isClear = true;
			p.levelTables.levels[1].record.best = 0;
			// A level losing its clear changes the counts, but the isClear flag set by hand
			// survives.
			Assert.True(p.SyncStatistics());
			Assert.True(p.record.isClear);
		}

		[Fact]
		public void TableRecordEncryptsFilesAndFallsBackToTheBackup(){
			// A unique temp path keeps test runs from colliding.
			string file = Path.Combine(Path.GetTempPath(), "privelio-rec-" + Guid.NewGuid().ToString("N") + ".xml");
			var records = new LevelRecords();
			records.list.Add(new LevelRecord{ locked = false, best = 4 });
			Assert.True(TableRecord.SaveRecord(file, records, true, true, false));
			Assert.DoesNotContain("records", File.ReadAllText(file));
			// Saving writes the .bak with the same bytes as the main file.
			Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(file + ".bak"));
			Assert.Equal(4, TableRecord.LoadRecord<LevelRecords>(file, false, true, false).list[0].best);
			// read as plain text it is no record
			Assert.Empty(TableRecord.LoadRecord<LevelRecords>(file, false, false, false).list);

			File.WriteAllBytes(file, new byte[]{ 1, 2, 3 });
			// With the first argument false there is no backup fallback, so damaged bytes give an
			// empty list and set the static lastException flag.
			Assert.Empty(TableRecord.LoadRecord<LevelRecords>(file, false, true, false).list);
			Assert.True(TableRecord.lastException);
			// With the first argument true, the backup is read instead.
			Assert.Equal(4, TableRecord.LoadRecord<LevelRecords>(file, true, true, false).list[0].best);
			File.Delete(file + ".bak");
			// With neither file readable, the result is again an empty list.
			Assert.Empty(TableRecord.LoadRecord<LevelRecords>(file, true, true, false).list);
			// a plain record falls back to its plain backup
			Assert.True(TableRecord.SaveRecord(file, records, true, false, false));
			File.WriteAllText(file, "<broken");
			Assert.Equal(4, TableRecord.LoadRecord<LevelRecords>(file, true, false, false).list[0].best);
			// Removes both files so the temp folder is left as found.
			File.Delete(file + ".bak");
			File.Delete(file);
		}

		[Fact]
		public void TableRecordKeepsPlayerPrefsRecordsUnderThePathWithoutTheDataFolder(){
			// Gives the in-process calls below a data folder, unless one is already set.
			if (Environment.GetEnvironmentVariable("PRIVELIO_DATA") == null)
				Environment.SetEnvironmentVariable("PRIVELIO_DATA", new PlayerRun().DataDir);
			// The name starts with "//". The PlayerPrefs key is this name without the data folder
			// in front.
			string name = "//rec_" + Guid.NewGuid().ToString("N") + ".xml", path = UnityEngine.Application.persistentDataPath + name;
			var records = new LevelRecords();
			records.list.Add(new LevelRecord{ locked = false, best = 6 });
			// The fifth argument true sends the record to PlayerPrefs instead of a file.
			Assert.True(TableRecord.SaveRecord(path, records, true, true, true));
			// Even with the encrypt argument true, the stored string holds readable XML, such as
			// best="6".
			Assert.Contains("best=\"6\"", UnityEngine.PlayerPrefs.GetString(name));
			Assert.Equal(UnityEngine.PlayerPrefs.GetString(name), UnityEngine.PlayerPrefs.GetString(name + ".bak"));
			Assert.False(File.Exists(path));
			Assert.Equal(6, TableRecord.LoadRecord<LevelRecords>(path, true, true, true).list[0].best);
			// a broken record falls back to the backup kept beside it
			UnityEngine.PlayerPrefs.SetString(name, "<broken");
			Assert.Equal(6, TableRecord.LoadRecord<LevelRecords>(path, true, true, true).list[0].best);
			// without the key the MD5 of the whole path is read
			UnityEngine.PlayerPrefs.DeleteKey(name);
			// This is the key form that old records use: the MD5 of the full path, holding plain
			// XML.
			UnityEngine.PlayerPrefs.SetString(TableRecord.MD5(path), Xml(records));
			Assert.Equal(6, TableRecord.LoadRecord<LevelRecords>(path, true, true, true).list[0].best);
		}

		[Fact]
		public void NormalizeKeepsMatchedRecordsAddsMissingOnesAndDropsTheRest(){
			var tables = new TimeAttackTables();
			foreach (var n in new[]{ "a", "b", "c" }) tables.list.Add(new TimeAttackTable{ name = n });
			var records = new TimeAttackRecords();
			records.list.Add(new TimeAttackRecord{ name = "c", count = 5 });
			records.list.Add(new TimeAttackRecord{ name = "x", count = 9 });
			records.list.Add(new TimeAttackRecord{ name = "a", count = 3 });
			records.list.Add(new TimeAttackRecord{ name = "a", count = 7 });
			// The result follows the table order a, b, c. Of the two records for "a", only the
			// first (3) is kept. The missing "b" is added with count 0. "x" has no table and is
			// dropped.
			records.Normalize(tables);
			Assert.Equal(new[]{ "a:3", "b:0", "c:5" }, records.list.Select(r => r.name + ":" + r.count));
			// Each kept or added record refers to its own table entry. The indexer returns null
			// for a name with no record.
			Assert.Same(tables.list[1], records["b"].refer);
			Assert.Null(records["x"]);
		}
	}
}
