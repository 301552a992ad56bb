/*
 * Drives the built Player through PlayerRun by piping text commands to it. Each "show" dumps the
 * screen, and the output is split on its echo so each dump can be checked on its own. Some tests
 * also check the playerprefs.json the Player wrote into the run's data folder. Seeded must write
 * prefs before Run starts the process. The later tests build Cells, Paths, a PuzzleCtrl and a
 * Level in this process and call their rule methods directly. The static level data is read once
 * and is shared by every test through Solve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Data;
using UnityEngine;
using Xunit;
using T = Cell.eType;

namespace PriveLio.Tests
{
	/// Playing a level (PuzzleCtrl, PuzzlePlayScene and its popups) through the Player; then the board's rules in this process.
	public class PlayLevelTests
	{
		/// <summary>
		/// The same puzzle.bytes the Player reads, loaded once when the class is first used. Solve
		/// takes its solutions from this copy, so a PlayerRun whose LevelData changes its own copy
		/// does not change what Solve draws.
		/// </summary>
		static readonly Root data = (Root)new DataBuilder().Deserialize(
			new MemoryStream(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "puzzle.bytes"))), null, typeof(Root));
		/// <summary>
		/// Waits for the start screen, then opens Starter level 1 through the menus. Many tests
		/// begin from this board.
		/// </summary>
		static readonly string[] open1 = { "wait 3", "click PlayGame", "click Package_Starter", "click Level_1" };

		/// Touches down on the first cell of "x,y x,y ...", drags along the rest and lets go on the last.
		static IEnumerable<string> Draw(string cells){
			// Turns each "x,y" token into a cell object name, so "1,2 1,1" becomes Cell_1_2 and
			// Cell_1_1.
			var c = cells.Split(' ').Select(s => "Cell_" + s.Replace(',', '_')).ToList();
			// A single cell gives just "down" and "up" with no drag. "1,2 1,1 2,1" gives down
			// Cell_1_2, drag Cell_1_1, drag Cell_2_1, up Cell_2_1.
			return new[] { "down " + c[0] }.Concat(c.Skip(1).Select(x => "drag " + x)).Concat(new[] { "up " + c.Last() });
		}

		/// Every flow of a shipped level drawn along its solution (or only its first cells).
		static IEnumerable<string> Solve(string package, int level, int take = 99){
			// Level numbers are 1-based, so level 40 reads levels[39]. First throws if no package
			// has that name.
			var l = data.packageTables.packages.First(p => p.name == package).levelTables.levels[level - 1];
			// Each flow becomes its own gesture, in stored order. With take = 2, only the first
			// two cells of each flow are drawn, which leaves partial lines.
			return l.flows.SelectMany(f => Draw(string.Join(" ", l.DeCompress(f).Take(take).Select(p => p.X + "," + p.Y))));
		}

		static string[] Cmds(params object[] parts){
			// A plain string is not an IEnumerable<string>, so it is wrapped as one command, while
			// arrays and command sequences are spread out. Any other argument type fails the
			// string cast.
			return parts.SelectMany(p => p as IEnumerable<string> ?? new[] { (string)p }).ToArray();
		}

		static PlayerRun Seeded(params string[] prefs){
			var run = new PlayerRun();
			// Each pref is "key=value", split at the first '=' so the value may hold more '='.
			// Values are written into the JSON as they are, so a value with quotes must arrive
			// already escaped, as the wallet_inventory seed does.
			File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), "{" + string.Join(",", prefs.Select(kv =>
				"\"" + kv.Substring(0, kv.IndexOf('=')) + "\": \"" + kv.Substring(kv.IndexOf('=') + 1) + "\"")) + "}");
			return run;
		}

		static string Rec(string level, int best = 0){
			// An unlocked level record whose best is 0 unless given.
			return "lvl_" + level + "=<Record><best>" + best + "</best><locked>false</locked></Record>";
		}

		static void Has(string screen, params string[] parts){ foreach (var p in parts) Assert.Contains(p, screen); }
		static void No(string screen, params string[] parts){ foreach (var p in parts) Assert.DoesNotContain(p, screen); }

		[Fact]
		public void ALevelLoadsDotsLabelsEdgesSpecialCellsAndAWindmillOnASharedDot(){
			// Special_2 and Special_6 are unlocked by seeding, so their level icons can be clicked
			// without clearing earlier levels.
			var output = Seeded(Rec("Special_2"), Rec("Special_6")).Run(Cmds(open1, "show", "key Escape", "key Escape",
				"click Package_Special", "click Level_6", "show", "key Escape", "key Escape", "key Escape", "click Setting", "click labelOff",
				"key Escape", "click PlayGame", "click Package_Special", "click Level_2", "show", Solve("Special", 2), "wait 1", "show"));
			// Piece 0 is everything before the first dump, so shows[i] holds the output from the
			// i-th "show" up to the next one.
			var shows = output.Split("> show");
			Has(shows[1], "titleLabel/textLevel \"1\"", "Hole Cell_2_2/holeSprite [hole] green", "Hole Cell_2_2/textLabel \"^0A\"");
			Assert.Equal(12, Regex.Matches(shows[1], @"EdgeLine\(Clone\) \[plane\] #008000FF").Count);
			Has(shows[2], "Cell_5_1/bridge [bridge]", "Cell_1_5/block [block]", "Cell_2_1/bend [bend]", "Cell_5_5/cross [cross]");
			Has(shows[3], "WindMill(Clone)/piece0 [128circle_2piece] green", "WindMill(Clone)/piece1 [128circle_2piece] #00FFFFFF",
				"hole_dummy_Cell_3_5/holeSprite [hole_dummy]");
			// Labels were switched off in Setting before the third dump, so no label text may
			// appear there.
			No(shows[3], "textLabel");
			// Both flows are drawn from the shared dot, which counts once per flow.
			Has(output, "CalcPipeRatePercent 38   38");
			// The fourth dump comes after drawing every Special 2 flow and waiting for the clear
			// popup.
			Has(shows[4], "ui/title \"Perfect Clear !\"");
		}

		[Fact]
		public void DrawingBackCutsTheOwnLineAndCrossingCutsAnotherWithTheBrokenSoundAndAShake(){
			// The gesture goes 0_2, 1_2, 1_1, 0_1 and back to 1_1. Stepping back onto 1_1 cuts 0_1
			// off the line before the first dump, which is taken while the finger is still down.
			var output = new PlayerRun().Run(Cmds(open1, "down Cell_0_2", "drag Cell_1_2", "drag Cell_1_1", "drag Cell_0_1", "drag Cell_1_1",
				"show", "up Cell_1_1", Draw("2,2 2,3 3,3 3,2 3,1"), "wait 1", "show", Draw("1,3 2,3"), "wait 0.1", "show"));
			var shows = output.Split("> show");
			Has(shows[1], "Cell_1_1/pathUp [path] #F50A0AFF");
			No(shows[1], "Cell_0_1/path");
			Has(shows[2], "Cell_3_3/pathLeft [path] green");
			No(shows[2], "[btnHint] x");
			// Splitting at the echo of "down Cell_1_3" separates the gestures before the crossing
			// from the crossing itself. Only the second part may hold the broken sound.
			No(output.Split("> down Cell_1_3")[0], "[Sound] broken");
			Has(output.Split("> down Cell_1_3")[1], "[Sound] broken");
			// Drawing 1,3 to 2,3 enters the green line at 2,3. Green is cut back to its dot at
			// 2,2, the hint button changes, and no path is left on 3_3.
			Has(shows[3], "Cell_2_3/pathLeft [path] #FFFF00FF", "Cell_2_2/center [circle] green", "[btnHint] x");
			No(shows[3], "Cell_3_3/path");
		}

		[Fact]
		public void ALineTurnsOnABendAndCrossesABridgeButNotABlockADotOrAWrongTurn(){
			var output = Seeded(Rec("Special_6")).Run(Cmds("wait 3", "click PlayGame", "click Package_Special", "click Level_6",
				Draw("1,2 1,1 2,1 2,0 3,0 4,0 5,0 5,1 5,2 6,2"), Draw("6,0 6,1 5,1 5,0"), Draw("2,3 2,2 2,1 2,0"),
				Draw("3,5 2,5 1,5"), Draw("0,2 0,3 1,3 2,3"), "show"));
			var s = output.Split("> show")[1];
			Has(output, "[Sound] confirm_4");
			// The blue line passes the bend at 2_1 by turning and the bridge at 5_1 straight,
			// while other lines cross those same cells the other way.
			foreach (var line in new[] { "2_1/pathLeft", "2_1/pathDown", "5_1/pathUp", "5_1/pathDown", "5_0/pathLeft", "2_0/pathRight" })
				Has(s, "Cell_" + line + " [path] #0000FFFF");
			Has(s, "Cell_5_1/pathRight [path] #00FFFFFF", "Cell_2_1/pathUp [path] #FF8000FF", "Cell_2_5/pathRight [path] #FFFF00FF",
				"Cell_1_3/pathLeft [path] green");
			// The 3,5 line stops at 2,5 because 1,5 is a block, and the step from 1,3 into 2,3 is
			// refused, so neither line shows a path leaving that way.
			No(s, "Cell_2_5/pathLeft", "Cell_1_3/pathRight");
		}

		[Fact]
		public void AMoveCountsOnlyWhenAnotherFlowIsDrawn(){
			var output = new PlayerRun().Run(Cmds(open1, "show", Draw("2,2 2,3"), "show", Draw("3,1 3,2 3,3 2,3 2,2"), "show",
				Draw("1,3 1,4"), "show"));
			// There is one textMove per dump. The first draw costs a move (x5 to x4), redrawing
			// the same flow from its other dot costs none, and a new flow costs another.
			Assert.Equal(new[] { "x5", "x4", "x4", "x3" }, Regex.Matches(output, "textMove \"(.*)\"").Select(m => m.Groups[1].Value));
		}

		[Fact]
		public void APerfectClearRecordsTheBestUnlocksTheNextSavesStatisticsAndPaysACoin(){
			var run = new PlayerRun();
			// Both dumps come from one run, so the prefs read afterwards hold everything the clear
			// saved.
			var shows = run.Run(Cmds(open1, Solve("Starter", 1), "wait 1", "show", "click PopupTopMenu/back", "wait 1", "show")).Split("> show");
			Has(shows[1], "ui/title \"Perfect Clear !\"", "coin/textMoney \"x1\"");
			Has(shows[2], "scene: LevelScene", "Level_1/icon [icon_star]", "Level_2/textLevel \"2\"");
			var prefs = run.File("playerprefs.json");
			Assert.Matches("\"lvl_Starter_1\": .*<best>5</best>", prefs);
			Assert.Matches("\"lvl_Starter_2\": .*<locked>false</locked>", prefs);
			Assert.Matches("\"pkg_Starter\": .*<countClear>1</countClear><countPerfect>1</countPerfect><scoreCurrent>1<", prefs);
			Has(prefs, "\"wallet_balance\": 1");
		}

		[Fact]
		public void EveryClearPopupOfASessionHasTheCloseButton(){
			var output = new PlayerRun().Run(Cmds(open1, Solve("Starter", 1), "wait 1", "show", "click btnNextLevel", "wait 1",
				Solve("Starter", 2), "wait 1", "show"));
			var shows = output.Split("> show");
			Has(shows[1], "popup: ClearPopup", "closepopup [closepopup]");
			Has(shows[2], "popup: ClearPopup", "closepopup [closepopup]");
			// The close-button message must never be missing a receiver, in the first clear popup
			// or the one reached through btnNextLevel.
			No(output, "showCloseBtn has no receiver");
		}

		[Fact]
		public void WithCellsLeftTheFillAlertOpensAndNothingIsRecorded(){
			var run = new PlayerRun();
			// Five flows are drawn but cells stay empty. The printed rate is 23 against 25, so the
			// fill alert opens instead of a clear.
			var output = run.Run(Cmds(open1, Draw("2,2 2,3 3,3 3,2 3,1"), Draw("0,2 0,1 0,0 1,0 2,0 2,1"), Draw("1,3 1,4 0,4 0,3"),
				Draw("4,3 4,4 3,4 2,4"), Draw("3,0 4,0 4,1 4,2"), "wait 1", "show", "click PopupTopMenu/back", "key Escape", "show"));
			var shows = output.Split("> show");
			Has(output, "CalcPipeRatePercent 23   25");
			Has(shows[1], "popup: FillAlertPopup", "coin/textMoney \"x0\"");
			Has(shows[2], "Level_2/locked [icon_lock]");
			// A failed fill saves no Starter level record at all.
			No(run.File("playerprefs.json"), "lvl_Starter");
		}

		[Fact]
		public void TheClearPopupPlaysAgainGoesNextBacksOutOfTheLastLevelAndOffersPacks(){
			// Play again resets the board: no paths and the move count back at x5, while the
			// earlier clear still shows its star.
			var shows = new PlayerRun().Run(Cmds(open1, Solve("Starter", 1), "click btnPlayAgain", "wait 1", "show",
				Solve("Starter", 1), "click btnNextLevel", "wait 1", "show")).Split("> show");
			Has(shows[1], "titleLabel/textLevel \"1\"", "text/textMove \"x5\"", "clearHistory [icon_star]");
			No(shows[1], "[path]");
			Has(shows[2], "titleLabel/textLevel \"2\"");

			// The last level, cleared over the move limit: closing goes back past the level list.
			var run = Seeded(Rec("Starter_40"), "pkg_Starter=<PackageRecordData><page>1</page></PackageRecordData>");
			// Drawing two cells of every flow first and then the full solution spends extra moves.
			// The clear is therefore not perfect: the move text is "-", no coin is paid, and the
			// stored best is 12.
			shows = run.Run(Cmds("wait 3", "click PlayGame", "click Package_Starter", "click Level_40", Solve("Starter", 40, 2),
				Solve("Starter", 40), "wait 1", "show", "click PopupTopMenu/back", "wait 2", "show")).Split("> show");
			Has(shows[1], "ui/title \"Level Clear !\"", "text/textMove \"-\"", "coin/textMoney \"x0\"");
			Has(shows[2], "scene: PackageScene");
			Assert.Matches("\"lvl_Starter_40\": .*<best>12</best>", run.File("playerprefs.json"));

			// After clearing level 30 and level 31, the go-package button has different text, and
			// the second one leads to the pack store.
			shows = Seeded(Rec("Starter_30")).Run(Cmds("wait 3", "click PlayGame", "click Package_Starter", "click Level_30",
				Solve("Starter", 30), "show", "click btnNextLevel", "wait 1", Solve("Starter", 31), "show", "click btnGoPackage", "wait 1", "show"))
				.Split("> show");
			Has(shows[1], "btnGoPackage/text \"Remove ads\"");
			No(shows[1], "btnPlayAgain");
			Has(shows[2], "btnGoPackage/text \"Get more packs\"");
			Has(shows[3], "scene: MorePackageScene");
		}

		[Fact]
		public void TheBoardButtonsGoToThePreviousLevelReloadAndGoNextOnlyAfterAClear(){
			// Starter_1 has a record with best 7 and Starter_2 is unlocked but not cleared, so
			// next is disabled on level 2 and enabled on level 1.
			var output = Seeded(Rec("Starter_1", 7), Rec("Starter_2")).Run(Cmds("wait 3", "click PlayGame", "click Package_Starter",
				"click Level_2", "show", "click btnNextLevel", "click btnPrevLevel", "wait 1", "show", Draw("2,2 2,3"),
				"click btnReloadLevel", "wait 1", "show", "click btnNextLevel", "wait 1", "show"));
			var shows = output.Split("> show");
			Has(shows[1], "titleLabel/textLevel \"2\"", "btnNextLevel [btnNextLevel] gray");
			// Clicking a disabled button only prints this message; the board stays on level 2.
			Has(output, "button is disabled: btnNextLevel");
			No(shows[1], "clearHistory");
			// Level 1 is the first level, so the previous button is gray, and its earlier record
			// shows clear history.
			Has(shows[2], "titleLabel/textLevel \"1\"", "clearHistory [icon_check]", "btnPrevLevel [btnPrevLevel] gray");
			No(shows[2], "btnNextLevel [btnNextLevel] gray");
			// Reload wipes the line drawn just before it and restores the move count.
			Has(shows[3], "text/textMove \"x5\"");
			No(shows[3], "[path]");
			Has(shows[4], "titleLabel/textLevel \"2\"");
		}

		[Fact]
		public void AHintDrawsTheLongestOpenFlowAndUsesOneWithNoneTheStoreIsOffered(){
			// The extra argument starts the Player with the test screen, which takes the "gui Get
			// GameMoney 1000" command. "answer" replies to the open dialog.
			var shows = new PlayerRun { Args = "--test-screen" }.Run(Cmds(open1, "click btnHint", "show", "answer no", "show",
				"gui Get GameMoney 1000", "click btnHint", "answer yes", "click hint_coin", "click hint_coin", "show",
				"click PopupTopMenu/back", "click btnHint", "wait 1", "show", "click btnHint", "wait 1", "show")).Split("> show");
			Has(shows[1], "dialog: [Alert] Hint | You have no hints left.");
			Has(shows[2], "popup: -");
			// Two hint_coin clicks take 980 from 1000 coins and give two hints.
			Has(shows[3], "popup: StorePopup", "btnHint/textHints \"2 x\"", "coin/textMoney \"x980\"");
			// Back on the board, the first hint draws the red flow and counts a move, and no green
			// path exists yet.
			Has(shows[4], "Cell_1_1/pathLeft [path] #F50A0AFF", "btnHint/textHints \"1 x\"", "text/textMove \"x4\"");
			No(shows[4], "[path] green");
			// The second hint draws green and uses the last hint, so the count shows "+".
			Has(shows[5], "Cell_3_3/pathLeft [path] green", "btnHint/textHints \"+\"");
		}

		[Fact]
		public void TheSolutionShowsWithAnItemOrOneBoughtBeforeWithNoneTheStoreIsOffered(){
			var shows = new PlayerRun().Run(Cmds(open1, "click btnSolution", "show", "answer yes", "show")).Split("> show");
			Has(shows[1], "dialog: [Alert] Solution | You have no solutions left.");
			Has(shows[2], "popup: StorePopupSolution");

			// The quotes are pre-escaped because Seeded puts values into the JSON unchanged.
			var run = Seeded("wallet_inventory=[\\\"Solution\\\",1]");
			shows = run.Run(Cmds(open1, "show", "click btnSolution", "show", "click btnReloadLevel", "wait 1", "show",
				"click btnSolution", "show")).Split("> show");
			Has(shows[1], "btnSolution/textSolutions \"x 1\"");
			Has(shows[2], "Cell_2_2/bg [plane] #00FF0040", "Cell_0_0/bg [plane] #F50A0A40", "btnSolution/textSolutions \"+\"");
			// Reload clears the cell tints the solution painted. Showing it again opens no dialog,
			// since this level's solution is already bought and the record stores that.
			No(shows[3], "/bg [plane]");
			Has(shows[4], "Cell_2_2/bg [plane] #00FF0040");
			No(shows[4], "dialog:");
			Assert.Matches("\"lvl_Starter_1\": .*<solution>true</solution>", run.File("playerprefs.json"));
		}

		[Fact]
		public void CoinsOnCellsPayWhenAFlowIsDrawnAlongItsSolution(){
			// Twenty perfect solves of level 1 in one run, each followed by play again.
			var again = Enumerable.Repeat(Solve("Starter", 1).Concat(new[] { "click btnPlayAgain", "wait 1" }), 20).SelectMany(x => x);
			var run = new PlayerRun();
			var output = run.Run(Cmds(open1, again, "show"));
			// One coin is for the first perfect clear; the rest lay on cells.
			int coins = int.Parse(Regex.Match(output.Split("> show")[1], "coin/textMoney \"x(\\d+)\"").Groups[1].Value);
			Assert.True(coins > 1);
			Has(run.File("playerprefs.json"), "\"wallet_balance\": " + coins);
		}

		[Fact]
		public void TheTutorialBlinksItsTextGivesHintsUntilCompleteThenCloses(){
			var output = new PlayerRun().Run(Cmds("wait 3", "click About", "click HowToPlay", "show", "wait 0.5", "show",
				Enumerable.Repeat(new[] { "click btnPuzzlePlay", "wait 1" }, 4).SelectMany(x => x), "show", "click btnPuzzlePlay", "show"));
			var shows = output.Split("> show");
			Has(shows[1], "popup: TutorialPopup", "Cell_1_2/bend [bend]");
			No(shows[1], "textTouch");
			Has(shows[2], "textTouch \"Touch for a hint\"");
			Has(output, "CalcPipeRatePercent 26   26");
			Has(shows[3], "popup: TutorialPopup");
			Has(shows[4], "popup: -", "scene: AboutScene");
		}

		[Fact]
		public void ClearingAPackageReportsItsAchievementsWhileSignedIn(){
			// Four clears in Starter plus the six Special levels make ten, which is enough for the
			// clear_10 and perfect_10 reports when Special 6 is cleared perfectly.
			var run = Seeded(Rec("Special_1", 1), Rec("Special_2", 1), Rec("Special_3", 1), Rec("Special_4", 1), Rec("Special_5", 1),
				Rec("Special_6"), "pkg_Starter=<PackageRecordData><countClear>4</countClear><countPerfect>4</countPerfect></PackageRecordData>");
			var output = run.Run(Cmds("wait 3", "click PlayGame", "click Package_Special", "click Level_6", Solve("Special", 6), "wait 1"));
			foreach (var id in new[] { "clear_10", "perfect_10", "Special_clear", "Special_perfect" })
				Has(output, "ReportScore : " + id + "  Result : True");
			Assert.Matches("\"pkg_Special\": .*<isClear>true</isClear><isPerfect>true</isPerfect>", run.File("playerprefs.json"));
		}

		// ---- the board's rules, in this process ----

		static Cell C(int x, int y, T type = T.NORMAL){
			// A bare Cell on its own GameObject; only point and type are set.
			var c = new GameObject().AddComponent<Cell>();
			c.point = new Point(x, y);
			c.type = type;
			return c;
		}

		/// A released line: its first cell holds the start hole that owns the path, every cell lists the hole.
		static PuzzleData.Path Stored(params Cell[] cells){
			// Builds a new hole each call. Only the first cell gets flowHole, but every cell gets
			// startHole.
			var hole = new GameObject().AddComponent<FlowHole>();
			hole.cell = cells[0];
			cells[0].flowHole = hole;
			hole.path.AddRange(cells);
			foreach (var c in cells) c.startHole = hole;
			return hole.path;
		}

		[Fact]
		public void APathIsFoundCutWhereALineEntersItExceptAcrossASpecialCellAndTrimmedWithItsHole(){
			// An open loop: a, b, c, d, the bridge, f. The bridge sits between d and f.
			Cell a = C(0, 0), b = C(1, 0), c = C(2, 0), d = C(2, 1), bridge = C(1, 1, T.BRIDGE), f = C(0, 1);
			var path = Stored(a, b, c, d, bridge, f);
			Assert.Equal(5, path.IndexOf(f));
			Assert.Equal(-1, path.IndexOf(C(0, 2)));
			// Entering c from (2,-1) cuts at c's index, 2.
			Assert.Equal(2, path.GetCutIndex(c, C(2, -1)));
			// Entering the bridge vertically crosses it rather than cutting, so -1.
			Assert.Equal(-1, path.GetCutIndex(bridge, C(1, 2)));
			// Entering the bridge from d cuts at 4, and entering from f cuts at 5.
			Assert.Equal(4, path.GetCutIndex(bridge, d));
			Assert.Equal(5, path.GetCutIndex(bridge, f));
			// On a two-cell path, entering its last cell from (1,-1) gives -1.
			Assert.Equal(-1, new PuzzleData.Path { a, b }.GetCutIndex(b, C(1, -1)));

			var hole = a.flowHole;
			// Index 6 is past the end, and the second call passes another path's hole; both return
			// false and leave the path whole.
			Assert.False(path.Trim(6, hole));
			Assert.False(path.Trim(2, Stored(C(5, 5)).startCell.flowHole));
			// Trimming at 3 keeps a, b and c. It clears the dropped cells' hole lists, while kept
			// cells still point at the hole.
			Assert.True(path.Trim(3, hole));
			Assert.Equal(new[] { a, b, c }, path);
			Assert.Empty(d.listStartHole);
			Assert.Same(hole, c.startHole);
			// Index 0 with a null hole empties the path.
			Assert.True(path.Trim(0, null));
			Assert.Empty(path);
		}

		static bool Moveable(Cell next, params Cell[] line){
			// The GameObject is inactive before AddComponent, so Unity does not run the
			// controller's Awake or OnEnable.
			var go = new GameObject();
			go.SetActive(false);
			var pc = go.AddComponent<PuzzleCtrl>();
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			((PuzzleData.Path)typeof(PuzzleCtrl).GetField("currentPath", flags).GetValue(pc)).AddRange(line);
			// The field and method are found by name through reflection, so renaming either breaks
			// these tests only at run time.
			return (bool)typeof(PuzzleCtrl).GetMethod("IsMoveableNextCell", flags).Invoke(pc, new object[] { next });
		}

		[Fact]
		public void ALineMayNotEnterABlockTurnOnABridgeOrGoStraightOnABend(){
			// Lines go from (0,0) through (1,0). A bridge allows straight on and refuses a turn, a
			// bend allows a turn and refuses straight, and a cross or normal cell allows a turn.
			Assert.False(Moveable(C(1, 0, T.BLOCK), C(0, 0)));
			Assert.True(Moveable(C(2, 0), C(0, 0), C(1, 0, T.BRIDGE)));
			Assert.False(Moveable(C(1, 1), C(0, 0), C(1, 0, T.BRIDGE)));
			Assert.True(Moveable(C(1, 1), C(0, 0), C(1, 0, T.BEND)));
			Assert.False(Moveable(C(2, 0), C(0, 0), C(1, 0, T.BEND)));
			Assert.True(Moveable(C(1, -1), C(0, 0), C(1, 0, T.CROSS)));
			Assert.True(Moveable(C(1, 1), C(0, 0), C(1, 0)));
		}

		static Point P(int x, int y){ return new Point(x, y); }

		[Fact]
		public void FlowsCompressAndDecompressTheFillCountAddsSharedDotsAndSpecialCellsAndFlowsAreFoundByTheirEnds(){
			// A 3x3 level where a byte is y*3+x, as the decompressions below show. The bridge is
			// at 1, the block at 8, and byte 4 ends both flows.
			var l = new Level { width = 3, height = 3, flows = new[] { new byte[] { 0, 2, 5, 4 }, new byte[] { 4, 3, 6, 7 } },
				bridge = new byte[] { 1 }, block = new byte[] { 8 } };
			var cells = new List<Point> { P(0, 0), P(1, 0), P(2, 0), P(2, 1), P(2, 2), P(1, 2), P(0, 2) };
			// Compress keeps only the ends and the corners, so the seven-cell U becomes four
			// points.
			Assert.Equal(new[] { P(0, 0), P(2, 0), P(2, 2), P(0, 2) }, l.Compress(cells));
			Assert.Equal(cells, l.DeCompress(l.Compress(cells)));
			// Between 0 and 4, decompression walks along x first and then y, giving (1,0) before
			// (1,1). One byte gives one point, and no bytes give none.
			Assert.Equal(new[] { P(0, 0), P(1, 0), P(1, 1) }, l.DeCompress(new byte[] { 0, 4 }));
			Assert.Equal(new[] { P(1, 1) }, l.DeCompress(new byte[] { 4 }));
			Assert.Empty(l.DeCompress(new byte[0]));
			// 9 cells, plus 1 for the bridge, plus 1 for the dot both flows share, minus 1 for the
			// block, gives 10.
			Assert.Equal(9 + 1 + 1 - 1, l.GetFillCount());
			// A flow is matched by its two end points in either order; ends that no flow joins
			// give null.
			Assert.Same(l.flows[1], l.GetFlow(P(1, 2), P(1, 1)));
			Assert.Same(l.flows[0], l.GetFlow(P(0, 0), P(1, 1)));
			Assert.Null(l.GetFlow(P(0, 0), P(1, 2)));
		}
	}
}
