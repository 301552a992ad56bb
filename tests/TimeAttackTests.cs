/*
 * Plays time attack through PlayerRun scripts that begin with Start. SolveNext appends the drags
 * for whichever board is on screen at the end of the commands so far. It replays those commands in
 * a separate run, takes the last listing and hands it to Solve. Solve is a backtracking search
 * that joins each colour's two dots so that every cell is filled. Line and Dots read one line or
 * the dot layout out of a listing; Line is also used by the settings tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PriveLio.Tests
{
	/// Time attack through the Player: board size, timed play, the best kept.
	public class TimeAttackTests
	{
		static readonly string[] Start = { "wait 3", "click TimeAttack", "click Row_1" };

		/// Adds to cmds the drags that solve the board on screen at their end (n x n), read by a run of
		/// its own: the Player seeds Random, so the same commands give the same boards.
		internal static List<string> SolveNext(List<string> cmds, int n = 5){
			// The wait stays in cmds, so the final run waits at the same point as the run that
			// read the board.
			cmds.Add("wait 1");
			// Every call replays all commands so far, which costs one full run per board solved.
			var output = new PlayerRun().Run(cmds.Concat(new[] { "show" }).ToArray());
			// Only the last listing counts, since earlier shows in cmds list older boards.
			cmds.AddRange(Solve(output.Substring(output.LastIndexOf("> show")), n));
			return cmds;
		}

		/// Joins the dots `show` lists so every cell is filled (a depth-first search).
		static IEnumerable<string> Solve(string shown, int n){
			// Each dot gives its colour and cell index row*n+column: with n 5, Cell_3_1 is 1*5+3 =
			// 8. Grouping by colour gives each flow its dot cells, of which [0] and [1] are used.
			var dots = Regex.Matches(shown, @"Hole Cell_(\d+)_(\d+)/holeSprite \[hole\] (\S+)").Cast<Match>()
				.GroupBy(m => m.Groups[3].Value, m => int.Parse(m.Groups[2].Value) * n + int.Parse(m.Groups[1].Value))
				.Select(g => g.ToArray()).ToList();
			// owner is 0 for a free cell and k+1 for a cell of flow k. Dots are claimed up front,
			// so no other flow passes through them.
			var owner = new int[n * n];
			for (int k = 0; k < dots.Count; k++) foreach (var c in dots[k]) owner[c] = k + 1;
			var paths = new List<int>[dots.Count];
			// Grows flow k from the last cell of path. Reaching the flow's second dot stores a
			// copy of the path and starts flow k+1 from its first dot. Entering a free cell claims
			// it and recurses, and a failed branch gives the cell back. Success needs every flow
			// joined and no cell left free.
			bool Walk(int k, List<int> path){
				if (k == dots.Count) return owner.All(o => o != 0);
				int at = path[path.Count - 1];
				foreach (int next in new[] { at - 1, at + 1, at - n, at + n }){
					// Drops steps off the board and wraps across a row edge. With n 5, the left
					// step from 5 (Cell_0_1) is 4 (Cell_4_0), which differs in both row and
					// column.
					if (next < 0 || next >= n * n || (next % n != at % n && next / n != at / n)) continue;
					// The second dot already belongs to flow k, so it can only be entered here.
					if (next == dots[k][1]){
						paths[k] = new List<int>(path) { next };
						// After the last flow, null is passed, and Walk returns before reading it.
						if (Walk(k + 1, k + 1 < dots.Count ? new List<int> { dots[k + 1][0] } : null)) return true;
					} else if (owner[next] == 0){
						owner[next] = k + 1;
						path.Add(next);
						if (Walk(k, path)) return true;
						owner[next] = 0;
						path.RemoveAt(path.Count - 1);
					}
				}
				return false;
			}
			// Fails with the listing in the message when there are no dots or no full filling.
			Assert.True(dots.Count > 0 && Walk(0, new List<int> { dots[0][0] }), "no solution for:\n" + shown);
			// Turns an index back into Cell_column_row.
			string Cell(int i) => "Cell_" + i % n + "_" + i / n;
			return paths.SelectMany(p => new[] { "down " + Cell(p[0]) }.Concat(p.Skip(1).Select(c => "drag " + Cell(c))).Concat(new[] { "up " + Cell(p.Last()) }));
		}

		internal static string Line(string shown, string start){
			// Returns null when no line matches, which makes the Assert.Equal it feeds fail.
			return shown.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start));
		}

		static string Dots(string shown){
			// All dot tokens in listing order, used to tell two boards apart.
			return string.Join(" ", Regex.Matches(shown, @"Hole Cell_\S+").Cast<Match>().Select(m => m.Value));
		}

		[Fact]
		public void TheBoardSizeChoiceIsShownAndKeptAfterARestart(){
			var run = new PlayerRun();
			// shows[1] is the menu, shows[2] the size popup, and shows[3] the menu after 6x6 is
			// chosen, with the popup closed.
			var shows = run.Run("wait 3", "click TimeAttack", "show", "click btnBoardSize", "show", "click 6x6", "show").Split("> show");
			Assert.Contains("btnBoardSize/textSize \"5x5\"", shows[1]);
			Assert.Contains("Row_1/textTitle \"1 minute\"", shows[1]);
			Assert.Contains("Row_3/textTitle \"3 minutes\"", shows[1]);
			Assert.Contains("Row_1/textRecord \"-\"", shows[1]);
			Assert.Contains("popup: BoardSizePopup", shows[2]);
			Assert.Contains("9x9/textBoardSize \"9x9\"", shows[2]);
			Assert.Contains("btnBoardSize/textSize \"6x6\"", shows[3]);
			Assert.Contains("popup: -", shows[3]);
			Assert.Contains("btnBoardSize/textSize \"6x6\"", run.Run("wait 3", "click TimeAttack", "show"));
		}

		[Fact]
		public void SolvedBoardsCountAndTheClockEndsTheGame(){
			// The leading show lists the fresh board, which SolveNext then reads and solves.
			var cmds = SolveNext(new List<string>(Start) { "show" });
			cmds.AddRange(new[] { "show", "wait 1", "show", "wait 62", "show", "click btnQuit", "show" });
			var output = new PlayerRun().Run(cmds.ToArray());
			var shows = output.Split("> show");
			// A new board: one minute left, nothing cleared or piped, and the move counter
			// starting at the number of flows.
			Assert.Equal("textTime \"00:01:00\"", Line(shows[1], "textTime"));
			Assert.Equal("textClear \"0\"", Line(shows[1], "textClear"));
			Assert.Equal("textPipe \"0%\"", Line(shows[1], "textPipe"));
			var flows = Regex.Match(shows[1], "textFlows \"0/(\\d+)\"").Groups[1].Value;
			Assert.Equal("textMove \"x" + flows + "\"", Line(shows[1], "textMove"));
			// solved: no moves left, every flow joined, every cell piped
			Assert.Equal("textMove \"x0\"", Line(shows[2], "textMove"));
			Assert.Equal("textFlows \"" + flows + "/" + flows + "\"", Line(shows[2], "textFlows"));
			Assert.Equal("textPipe \"100%\"", Line(shows[2], "textPipe"));
			// then the count rises and another board loads
			Assert.Equal("textClear \"1\"", Line(shows[3], "textClear"));
			Assert.Equal("textPipe \"0%\"", Line(shows[3], "textPipe"));
			Assert.NotEqual(Dots(shows[1]), Dots(shows[3]));
			// 62 s outlasts the one-minute clock.
			Assert.Contains("End game Time Trial", output.Split("> wait 62")[1]);
			Assert.Contains("popup: TimeAttackPopup", shows[4]);
			Assert.Equal("textTime \"00:00:00\"", Line(shows[4], "textTime"));
			Assert.Equal("labelClear/textCount \"1\"", Line(shows[4], "labelClear/textCount"));
			Assert.Equal("labelBest/textBest \"1\"", Line(shows[4], "labelBest/textBest"));
			Assert.Contains("scene: TimeAttackScene", shows[5]);
			Assert.Contains("Row_1/textRecord \"1 clear\"", shows[5]);
			Assert.Contains("Row_2/textRecord \"-\"", shows[5]);
		}

		[Fact]
		public void TheBestIsKeptOnlyWhenBeatenAndSaved(){
			// Play 1 solves one board. Play 2 solves none. Play 3 solves two, the inner SolveNext
			// reading the board that follows the first solve.
			var cmds = SolveNext(new List<string>(Start));
			cmds.AddRange(new[] { "wait 62", "click btnPlayAgain", "show", "wait 62", "show", "click btnPlayAgain" });
			SolveNext(SolveNext(cmds));
			cmds.AddRange(new[] { "wait 62", "show", "click btnQuit" });
			var run = new PlayerRun();
			var shows = run.Run(cmds.ToArray()).Split("> show");
			// Again: the clock and the count start anew
			Assert.Equal("textTime \"00:01:00\"", Line(shows[1], "textTime"));
			Assert.Equal("textClear \"0\"", Line(shows[1], "textClear"));
			// 0 does not beat 1
			Assert.Equal("labelClear/textCount \"0\"", Line(shows[2], "labelClear/textCount"));
			Assert.Equal("labelBest/textBest \"1\"", Line(shows[2], "labelBest/textBest"));
			// 2 does
			Assert.Equal("labelClear/textCount \"2\"", Line(shows[3], "labelClear/textCount"));
			Assert.Equal("labelBest/textBest \"2\"", Line(shows[3], "labelBest/textBest"));
			Assert.Contains("Row_1/textRecord \"2 clear\"", run.Run("wait 3", "click TimeAttack", "show"));
		}

		[Fact]
		public void LeavingThePlayStopsTheClock(){
			// The board is left by Escape, then by the top menu's back button, and each exit is
			// followed by 65 s, more than the clock.
			var output = new PlayerRun().Run("wait 3", "click TimeAttack", "click Row_1", "key Escape", "wait 65", "show",
				"click Row_1", "click TopMenu/back", "wait 65", "show");
			Assert.DoesNotContain("End game Time Trial", output);
			// Neither wait ends the game, opens a popup or records a result.
			foreach (var shown in output.Split("> show").Skip(1)){
				Assert.Contains("scene: TimeAttackScene", shown);
				Assert.Contains("popup: -", shown);
				Assert.Contains("Row_1/textRecord \"-\"", shown);
			}
		}
	}
}
