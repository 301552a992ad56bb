/*
 * Checks from PlayerRun transcripts that boot reaches the intro with the social platform signed
 * in. It also checks that the intro's buttons and Escape move between scenes, and that Escape on
 * the intro asks before quitting.
 */
using Xunit;

namespace PriveLio.Tests
{
	/// The start and the scene navigation, through the Player as it joins the game.
	public class StartTests
	{
		[Fact]
		public void BootsThroughLoadingToTheIntroMenu(){
			var output = new PlayerRun().Run("wait 3", "show");
			Assert.Contains("SocialPlatform authenticated : True", output);
			Assert.Contains("scene: IntroScene", output);
			Assert.Contains("\"Play\"", output);
		}

		[Fact]
		public void EachMenuButtonOpensItsSceneAndEscapeGoesBack(){
			var output = new PlayerRun().Run("wait 3",
				"click PlayGame", "show", "key Escape", "show",
				"click TimeAttack", "show", "key Escape",
				"click Setting", "show", "key Escape",
				"click About", "show", "key Escape", "show");
			// The Escapes from time attack and settings are checked only by the next intro button
			// leading to its scene.
			var shows = output.Split("> show");
			Assert.Contains("scene: PackageScene", shows[1]);
			Assert.Contains("scene: IntroScene", shows[2]);
			Assert.Contains("scene: TimeAttackScene", shows[3]);
			Assert.Contains("scene: SettingScene", shows[4]);
			Assert.Contains("scene: AboutScene", shows[5]);
			Assert.Contains("scene: IntroScene", shows[6]);
		}

		[Fact]
		public void EscapeOnTheIntroAsksBeforeQuitting(){
			var output = new PlayerRun().Run("wait 3", "key Escape", "answer no", "show", "key Escape", "answer yes", "show");
			Assert.Contains("scene: IntroScene", output.Split("> answer no")[1]);
			Assert.Contains("(the game quit)", output);
			// Nothing is listed after the quit, so the last show never ran.
			Assert.DoesNotContain("> show", output.Split("> answer yes")[1]);
		}
	}
}
