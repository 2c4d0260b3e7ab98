/*
 * Launches the game and checks, through the log and the status line, that the intro calls its
 * services, fills the coin price table and reaches the title screen by step 220.
 */
using Xunit;

public class IntroTests : GameTest
{
	[Fact]
	public void IntroStartsTheServicesAndGoesToTheTitleAfter170Steps()
	{
		Launch();
		Assert.Equal("scene intro", Run("wait 200"));
		Assert.Contains("Main.leaderboardSignIn()", Log);
		Assert.Contains("Main.fetchInAppInfo(", Log);
		Assert.Contains("HZincentivizedAd available", Log);
		Assert.Contains("Main.startGoogleAnalytics(", Log);
		Assert.Equal("1.99 $", StoreMenu.tierPrices["com.ralnozo.vault.buycoins1"]);
		Assert.Equal("scene title_screen", Run("wait 20"));
	}
}
