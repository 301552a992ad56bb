/*
 * Drives the package list, the more-packages list and the level screen through the Player.
 * Ownership and records are written straight into playerprefs.json before the run. Output is split
 * on "> show", so index i holds the screen printed by the i-th show and index 0 holds everything
 * before it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PriveLio.Tests
{
	/// Choosing a package and a level: PackageScene, MorePackageScene and LevelScene through the Player.
	/// Ownership and records are seeded the way the game saves them (wallet and records in PlayerPrefs).
	public class PackageLevelTests
	{
		/// <summary>
		/// The banner picks one of these lines while some package is still for sale.
		/// </summary>
		static readonly string[] PackageBanners = { "Get more packs for new puzzles!", "New packs are waiting for you.", "More packs, more fun." };
		/// <summary>
		/// Once nothing is left to buy, the banner picks from these lines.
		/// </summary>
		static readonly string[] HintBanners = { "Stuck on a level? Use a hint!", "Hints draw a whole flow for you.", "Get more hints in the store." };
		/// <summary>
		/// The banner on MorePackageScene while packages are still offered there.
		/// </summary>
		const string StoreBanner = "Visit the store for hints, solutions and new packs.";

		// One drag moves the package list a step; two reach its end and the More button.
		const string ScrollDown = "down 240 300\ndrag 240 350\ndrag 240 760\nup 240 760\nwait 1";

		/// <summary>
		/// Each record is "key=value". Only the text up to the next '=' becomes the value, so
		/// values hold no '='. Values are not escaped either, so they hold no double quote.
		/// </summary>
		static PlayerRun Seeded(string owned, params string[] records){
			var run = new PlayerRun();
			var prefs = records.Select(r => r.Split('=')).Select(kv => "\"" + kv[0] + "\": \"" + kv[1] + "\"").ToList();
			// The owned list becomes wallet_inventory, a JSON string holding an array of id and
			// count pairs: "Bonus,Master" gives ["Bonus",1,"Master",1] with its inner quotes
			// escaped.
			if (owned != null) prefs.Add("\"wallet_inventory\": \"[" + string.Join(",", owned.Split(',').Select(i => "\\\"" + i + "\\\",1")) + "]\"");
			// Overwrites the whole prefs file, so only the seeded keys exist at the first start.
			File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), "{" + string.Join(",", prefs) + "}");
			return run;
		}

		/// <summary>
		/// Builds the XML for a level record with the given best, always unlocked. Extra elements
		/// go in through more, such as a solution flag.
		/// </summary>
		static string LevelRecord(int best, string more = ""){
			return "<Record><best>" + best + "</best><locked>false</locked>" + more + "</Record>";
		}

		/// <summary>
		/// Captures the quoted text of the indented Banner line. With no match, Groups[1].Value is
		/// an empty string.
		/// </summary>
		static string Banner(string screen){
			return Regex.Match(screen, "  Banner \"([^\"]*)\"").Groups[1].Value;
		}

		[Fact]
		public void PackageListShowsFreeAndOwnedPackagesWithScoresAndMoreListsTheRest(){
			// Bonus is owned, and Starter has a saved score of 2. The two ScrollDown steps bring
			// the More button into view before the test clicks it.
			var output = Seeded("Bonus", "pkg_Starter=<PackageRecordData><scoreCurrent>2</scoreCurrent></PackageRecordData>")
				.Run("wait 3", "click PlayGame", "show", ScrollDown, ScrollDown, "show", "click MorePackages", "show");
			var shows = output.Split("> show");
			Assert.Contains("scene: PackageScene", shows[1]);
			// Starter and Special are free, and owned Bonus is listed with its description.
			// Unowned Master and the all_packages bundle are not listed here.
			Assert.Contains("Package_Starter/score \"2 / 40\"", shows[1]);
			Assert.Contains("Package_Special/score \"0 / 6\"", shows[1]);
			Assert.Contains("Package_Bonus/score \"0 / 10\"", shows[1]);
			Assert.Contains("Package_Bonus/description \"10 levels, 6x6 to 7x7\"", shows[1]);
			Assert.DoesNotContain("Package_Master", shows[1]);
			Assert.DoesNotContain("Package_all_packages", shows[1]);
			Assert.Contains("TextMorePackages \"More packages\"", shows[2]);
			Assert.Contains(Banner(shows[1]), PackageBanners);

			// The more-packages list shows what is still for sale, with prices, and leaves out
			// free or owned packages. all_packages shows an empty score.
			Assert.Contains("scene: MorePackageScene", shows[3]);
			Assert.Contains("Package_Master/description \"10 levels, 8x8 to 9x9 ($0.99)\"", shows[3]);
			Assert.Contains("Package_all_packages/score \"\"", shows[3]);
			Assert.DoesNotContain("Package_Bonus", shows[3]);
			Assert.DoesNotContain("Package_Starter", shows[3]);
			Assert.Equal(StoreBanner, Banner(shows[3]));

			// an empty purchase id is none: the package is free and listed
			output = new PlayerRun { LevelData = d => d.packageTables.packages[0].iap = "" }.Run("wait 3", "click PlayGame", "show");
			// With an empty purchase id, Starter counts as free and is still listed with its
			// score.
			Assert.Contains("Package_Starter/score \"0 / 40\"", output);
		}

		[Fact]
		public void WithNothingLeftToBuyTheBannersAndTheMoreButtonTurnToHints(){
			// Every single package bought: all_packages is no longer offered on its own.
			var shows = Seeded("Bonus,Master").Run("wait 3", "click PlayGame", "show", ScrollDown, ScrollDown, "show", "click MorePackages", "show").Split("> show");
			// With both paid packages owned, Master joins the main list. The More button, the
			// banners and the more list switch to hints, and the more list shows no package.
			Assert.Contains("Package_Master/score \"0 / 10\"", shows[1]);
			Assert.Contains("TextMorePackages \"More hints\"", shows[2]);
			Assert.Contains(Banner(shows[1]), HintBanners);
			Assert.DoesNotContain("Package_", shows[3]);
			Assert.Contains(Banner(shows[3]), HintBanners);

			// all_packages owns every package for sale.
			shows = Seeded("all_packages").Run("wait 3", "click PlayGame", "show").Split("> show");
			// Owning all_packages alone unlocks Bonus and Master: both are listed without a price,
			// and the banner offers hints.
			Assert.Contains("Package_Bonus/description \"10 levels, 6x6 to 7x7\"", shows[1]);
			Assert.Contains("Package_Master/description \"10 levels, 8x8 to 9x9\"", shows[1]);
			Assert.Contains(Banner(shows[1]), HintBanners);
		}

		[Fact]
		public void TappingTheBannerGoesToMorePackages(){
			// The banner on the package list opens MorePackageScene.
			var shows = new PlayerRun().Run("wait 3", "click PlayGame", "click Banner", "show").Split("> show");
			Assert.Contains("scene: MorePackageScene", shows[1]);
		}

		[Fact]
		public void APackageTappedRightAfterADragOpens(){
			// The drag returns to its starting point. The tap that follows must still open the
			// package.
			var shows = new PlayerRun().Run("wait 3", "click PlayGame", "down 240 300", "drag 240 350", "drag 240 300", "up 240 300",
				"wait 1", "click Package_Starter", "show").Split("> show");
			Assert.Contains("scene: LevelScene", shows[1]);
		}

		[Fact]
		public void LevelScreenShowsThirtyLevelsAPageWithLocksStarsChecksTitleAndDots(){
			// Starter level 1 has best 5, level 2 has best 9, and level 3 has best 0 plus a
			// solution flag.
			var output = Seeded(null, "lvl_Starter_1=" + LevelRecord(5), "lvl_Starter_2=" + LevelRecord(9),
				"lvl_Starter_3=" + LevelRecord(0, "<solution>true</solution>"))
				.Run("wait 3", "click PlayGame", "click Package_Starter", "show");
			var screen = output.Split("> show")[1];
			Assert.Contains("stageName \"Starter\"", screen);
			Assert.Contains("PageCommentWidget(Clone) \"Getting started\"", screen);
			// Best 5 shows a star and best 9 a check. Level 3 shows its number and the solution
			// icon, but no result icon.
			Assert.Contains("Level_1/icon [icon_star]", screen);
			Assert.Contains("Level_2/icon [icon_check]", screen);
			Assert.Contains("Level_3/textLevel \"3\"", screen);
			Assert.Contains("Level_3/solution [icon_solution]", screen);
			Assert.DoesNotContain("Level_3/icon", screen);
			// Level 4 has no record, so it is locked and hides its number.
			Assert.Contains("Level_4/locked [icon_lock]", screen);
			Assert.DoesNotContain("Level_4/textLevel", screen);
			Assert.DoesNotContain("Level_1/locked", screen);
			// Thirty on the first page, in order; the rest are on the next page.
			var levels = Regex.Matches(screen, @"  Level_(\d+)/(locked|textLevel) ").Select(m => int.Parse(m.Groups[1].Value)).ToList();
			Assert.Equal(Enumerable.Range(1, 30), levels);
			Assert.Equal(new[] { "[dot]", "[dot] x0.5" }, Regex.Matches(screen, @"DotWidget\(Clone\) (.*)").Select(m => m.Groups[1].Value.Trim()));
		}

		[Fact]
		public void TappingAnUnlockedLevelOpensItALockedOneDoesNothing(){
			// Without records, levels 2 and 3 are locked: tapping them leaves the LevelScene open.
			// Level 1 opens the puzzle with title 1.
			var shows = new PlayerRun().Run("wait 3", "click PlayGame", "click Package_Starter",
				"down Level_2", "up Level_2", "show", "click Level_3", "show", "down Level_1", "up Level_1", "show").Split("> show");
			Assert.Contains("scene: LevelScene", shows[1]);
			Assert.Contains("scene: LevelScene", shows[2]);
			Assert.Contains("scene: PuzzlePlayScene", shows[3]);
			Assert.Contains("titleLabel/textLevel \"1\"", shows[3]);
		}

		[Fact]
		public void TopMenuOpensTheStoreAndGoesBack(){
			// The top-menu back closes only the store popup. The next two backs step out to
			// PackageScene and then IntroScene.
			var shows = new PlayerRun().Run("wait 3", "click PlayGame", "click Package_Special", "click store", "show",
				"click PopupTopMenu/back", "click back", "show", "click back", "show").Split("> show");
			Assert.Contains("popup: StorePopup", shows[1]);
			Assert.Contains("scene: PackageScene", shows[2]);
			Assert.Contains("popup: -", shows[2]);
			Assert.Contains("scene: IntroScene", shows[3]);
		}

		[Fact]
		public void LevelPagesScrollOneStepPerDragAndThePageIsKeptPerPackageAcrossARestart(){
			var run = new PlayerRun();
			// The drag starts on level 1 and holds there first: a scroll must not open it.
			var shows = run.Run("wait 3", "click PlayGame", "click Package_Starter",
				"down Level_1", "wait 0.5", "drag 300 400", "drag 200 400", "up 200 400", "wait 1", "show",
				"click back", "click Package_Special", "show", "click back", "click Package_Starter", "show").Split("> show");
			// The 100-pixel left drag moves exactly one page: level 31 and the "Going further"
			// title appear, and level 1 is gone.
			Assert.Contains("scene: LevelScene", shows[1]);
			Assert.Contains("\"Going further\"", shows[1]);
			Assert.Contains("Level_31/locked", shows[1]);
			Assert.DoesNotContain("Level_1/", shows[1]);
			Assert.Equal(new[] { "[dot] x0.5", "[dot]" }, Regex.Matches(shows[1], @"DotWidget\(Clone\) (.*)").Select(m => m.Groups[1].Value.Trim()));
			// Special opens on its own first page. Going back to Starter shows page 2 again, since
			// the page is kept for each package.
			Assert.Contains("Level_1/textLevel", shows[2]);
			Assert.Contains("\"Going further\"", shows[3]);

			// This second Run is a restart: Starter still opens on page 2. A right drag then
			// returns to page 1.
			shows = run.Run("wait 3", "click PlayGame", "click Package_Starter", "show",
				"down 100 400", "drag 400 400", "up 400 400", "wait 1", "show").Split("> show");
			Assert.Contains("Level_31/locked", shows[1]);
			Assert.Contains("Level_1/textLevel", shows[2]);
			Assert.DoesNotContain("Level_31", shows[2]);
			Assert.Contains("\"Getting started\"", shows[2]);

			// pages without a title still have their stops and dots
			var untitled = new PlayerRun { LevelData = d => d.packageTables.packages[0].levelTables.pages = null }
				.Run("wait 3", "click PlayGame", "click Package_Starter", "down 400 400", "drag 300 400", "drag 200 400", "up 200 400", "wait 1", "show");
			// With the page table null, the page has no title, but it still turns and its dots
			// swap.
			Assert.Contains("Level_31/locked", untitled);
			Assert.DoesNotContain("\"Going further\"", untitled);
			Assert.Equal(new[] { "[dot] x0.5", "[dot]" }, Regex.Matches(untitled, @"DotWidget\(Clone\) (.*)").Select(m => m.Groups[1].Value.Trim()));
		}

		[Fact]
		public void PackageListScrollsOneStepPerDragToTheMoreButtonAndKeepsItsPageAcrossARestart(){
			var run = new PlayerRun();
			// One drag step: press, small move, long move, release, wait a second, then show.
			string[] up = { "down 240 300", "drag 240 350", "drag 240 560", "up 240 560", "wait 1", "show" };
			var shows = run.Run(new[]{ "wait 3", "click PlayGame", "show" }.Concat(up).Concat(up)
				.Concat(new[]{ "click back", "click PlayGame", "show" }).ToArray()).Split("> show");
			// First view: Starter is in view, and Lagoon and the More button are not.
			Assert.Contains("Package_Starter/packageName", shows[1]);
			Assert.DoesNotContain("Package_Lagoon/packageName", shows[1]);
			Assert.DoesNotContain("MorePackages", shows[1]);
			// After one step, Special has left the view and Lagoon has entered, but Tundra has
			// not.
			Assert.DoesNotContain("Package_Special/packageName", shows[2]);
			Assert.Contains("Package_Lagoon/packageName", shows[2]);
			Assert.DoesNotContain("Package_Tundra/packageName", shows[2]);
			Assert.DoesNotContain("Package_Garden/packageName", shows[3]);
			// The second step reaches the end of the list and the More button.
			Assert.Contains("TextMorePackages \"More packages\"", shows[3]);
			// Leaving and reopening the list within the same run shows Tundra but not Garden.
			Assert.Contains("Package_Tundra/packageName", shows[4]);
			Assert.DoesNotContain("Package_Garden/packageName", shows[4]);

			// After a restart, the list reopens where it was left. A drag the other way moves one
			// step, bringing Garden into view and Tundra out.
			shows = run.Run("wait 3", "click PlayGame", "show", "down 240 560", "drag 240 500", "drag 240 300", "up 240 300", "wait 1", "show").Split("> show");
			Assert.Contains("Package_Tundra/packageName", shows[1]);
			Assert.Contains("Package_Garden/packageName", shows[2]);
			Assert.DoesNotContain("Package_Tundra/packageName", shows[2]);
		}
	}
}
