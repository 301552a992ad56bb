/*
 * Runs the game through PlayerRun scripts and checks the transcript. Splitting it on '> show' puts
 * into segment i what the i-th show listed, plus the output of the commands after it. Line picks
 * one listing line by its prefix. A second script on the same PlayerRun checks what a restart
 * keeps.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static PriveLio.Tests.TimeAttackTests;

namespace PriveLio.Tests
{
	/// Settings, About and the intro's More games, through the Player.
	public class SettingsAboutTests
	{
		[Fact]
		public void SoundOffIsSavedGreysTheOnButtonAndMutesButtonSounds(){
			var run = new PlayerRun();
			// The second click on soundOff comes after the show, so its muted button sound falls
			// in the listed segment.
			var output = run.Run("wait 3", "click Setting", "click soundOff", "show", "click soundOff");
			var shown = output.Split("> show")[1];
			// The chosen option is listed plain and the other one gray.
			Assert.Equal("btn/soundOn [soundOn] gray", Line(shown, "btn/soundOn"));
			Assert.Equal("soundOn/txt \"On\" gray", Line(shown, "soundOn/txt"));
			Assert.Equal("btn/soundOff [soundOff]", Line(shown, "btn/soundOff"));
			Assert.Equal("soundOff/txt \"Off\"", Line(shown, "soundOff/txt"));
			Assert.Contains("[Sound] button_press (volume 0)", output.Split("> show")[1]);
			// kept after a restart; On gives the full volume again; back goes to the intro
			var shows = run.Run("wait 3", "click Setting", "show", "click soundOn", "click SettingScene/back", "show").Split("> show");
			// shows[0] is everything before the first show, so the Setting click already plays
			// muted.
			Assert.Contains("[Sound] button_press (volume 0)", shows[0]);
			// This is listed before On is clicked, so it is the state kept from the first run.
			Assert.Equal("soundOff/txt \"Off\"", Line(shows[1], "soundOff/txt"));
			Assert.Equal("soundOn/txt \"On\" gray", Line(shows[1], "soundOn/txt"));
			// After On, the back press logs no volume. The newline keeps a muted line from
			// matching.
			Assert.Contains("[Sound] button_press\n", shows[1].Split("> click SettingScene/back")[1]);
			Assert.Contains("scene: IntroScene", shows[2]);
		}

		[Fact]
		public void LabelOffIsSavedAndTheNextBoardShowsNoLetters(){
			var run = new PlayerRun();
			var board = new[] { "click SettingScene/back", "click TimeAttack", "click Row_1", "show" };
			var shows = run.Run(new[] { "wait 3", "click Setting", "click labelOff", "show" }.Concat(board).ToArray()).Split("> show");
			Assert.Equal("labelOff/txt \"Off\"", Line(shows[1], "labelOff/txt"));
			Assert.Equal("labelOn/txt \"On\" gray", Line(shows[1], "labelOn/txt"));
			Assert.Contains("Hole Cell_", shows[2]);
			Assert.DoesNotContain("textLabel", shows[2]);
			// The settings listing comes before labelOn is clicked, so it shows the kept Off. The
			// board after it has labels again.
			shows = run.Run(new[] { "wait 3", "click Setting", "show", "click labelOn" }.Concat(board).ToArray()).Split("> show");
			Assert.Equal("labelOff/txt \"Off\"", Line(shows[1], "labelOff/txt"));
			Assert.Contains("/textLabel \"^", shows[2]);
		}

		[Fact]
		public void AboutShowsNameAndVersionAndMailsThem(){
			var output = new PlayerRun().Run("wait 3", "click About", "show", "click MailToUs");
			Assert.Equal("text/gameTitle \"Dot Flow v1.0.0\"", Line(output.Split("> show")[1], "text/gameTitle"));
			Assert.Contains("OpenURL: mailto:support@puzzlegame.example?subject=DotFlow_v1.0.0_Android_Support", output);
		}

		[Fact]
		public void ReviewOpensTheStorePageOnYesOnly(){
			var output = new PlayerRun().Run("wait 3", "click About", "click ReviewApp", "show", "answer no", "click ReviewApp", "answer yes");
			Assert.Contains("dialog: [Alert] Rate this game |", output);
			// This also covers the first prompt, which was answered no.
			Assert.DoesNotContain("OpenURL", output.Split("> answer yes")[0]);
			Assert.Contains("OpenURL: market://details?id=com.privelio.dotflow", output.Split("> answer yes")[1]);
		}

		[Fact]
		public void HowToPlayOpensTheTutorial(){
			var shown = new PlayerRun().Run("wait 3", "click About", "click HowToPlay", "show");
			Assert.Contains("popup: TutorialPopup", shown);
			Assert.Contains("[TutorialPopup]", shown);
		}

		[Fact]
		public void MoreGamesSearchesTheStoreOnlyWhenOnline(){
			Assert.Contains("OpenURL: market://search?q=pub:privelio", new PlayerRun().Run("wait 3", "click MoreGames"));
			var offline = new PlayerRun();
			offline.Env["PRIVELIO_OFFLINE"] = "1";
			var output = offline.Run("wait 3", "click MoreGames");
			// Proves the click ran, so the missing OpenURL means nothing was opened.
			Assert.Contains("> click MoreGames", output);
			Assert.DoesNotContain("OpenURL", output);
		}
	}
}
