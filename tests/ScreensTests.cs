/*
 * Drives the game through its overlay screens: the continue panel, the pause menu, the end screen,
 * character select, the end screen's service buttons and the back key. Each test seeds saved
 * values with Save, then starts a run or launches. It feeds Run scripted taps and frame waits, and
 * checks the status string Run returns, the plugin log and PlayerPrefs. ScreensTest adds two
 * helpers: Shown, which asks whether a named object can be found, and ToEndScreen, which plays one
 * run into the end screen.
 */
using com.ralnozo.unityplugins;
using UnityEngine;
using Xunit;

public abstract class ScreensTest : GameTest
{
	/// <summary>
	/// A button counts as shown only while Engine.Find can find it, so paired buttons such as pay
	/// and its disabled twin are told apart by which one exists.
	/// </summary>
	protected static bool Shown(string name) => Engine.Find(name) != null;

	/// <summary>
	/// Seeds the coin total, dies once, then leaves the continue panel by its exit button and waits
	/// 50 frames for the end screen to settle before returning the status.
	/// </summary>
	protected string ToEndScreen(int coins = 0)
	{
		Save("total coins", coins);
		StartRun();
		Die();
		return Run("tap continueExitButton", "wait 50");
	}
}

public class ContinuePanelTests : ScreensTest
{
	/// <summary>
	/// With 60 coins the first continue costs 50, leaving 60 − 50 = 10, which is too few for the
	/// next paid continue.
	/// </summary>
	[Fact]
	public void PayOrAVideoRestartsTheRunTooFewCoinsOpensTheStoreExitEnds()
	{
		Save("total coins", 60);
		StartRun();
		// Left alone for 2600 frames the runner dies and the panel offers the first continue at
		// 50.
		Assert.Contains("continue panel (cost 50) | runner down", Run("wait 2600"));
		// Paying starts a paused countdown; 2 frames are enough for the status to show it.
		Assert.Contains("coins 10 | countdown | paused", Run("tap payButton", "wait 2"));
		Assert.Equal(10, PlayerPrefs.GetInt("total coins"));
		// After 240 more frames the countdown is over and the run is live again.
		Assert.DoesNotContain("countdown", Run("wait 240"));
		Die();
		Assert.Contains("countdown", Run("tap watchAdButton", "wait 2"));
		Assert.Contains("Heyzap: rewarded video ad shown", Log);
		Run("wait 240");
		// The video was just used, so this third panel offers neither a ready video nor an
		// affordable payment.
		Assert.Contains("continue panel", Die());
		Assert.True(Shown("adUnavailableButton"));
		// With 10 coins pay opens the store in place of the panel, and back returns to the panel.
		string s = Run("tap payButton");
		Assert.Contains("store", s);
		Assert.DoesNotContain("continue panel", s);
		s = Run("back", "wait 5");
		Assert.Contains("continue panel", s);
		Assert.DoesNotContain("store", s);
		s = Run("tap continueExitButton");
		Assert.Contains("end screen", s);
		Assert.DoesNotContain("continue panel", s);
	}

	/// <summary>
	/// Costs double each time: 50 + 100 + 200 + 400 = 750 of the 1000 coins, leaving the 250
	/// checked at the fifth death.
	/// </summary>
	[Fact]
	public void PaidContinuesDoubleUpTo400AndStopAfterFour()
	{
		Save("total coins", 1000);
		StartRun();
		foreach (int cost in new[] { 50, 100, 200, 400 })
		{
			Assert.Contains("continue panel (cost " + cost + ")", Die());
			Run("tap payButton", "wait 240");
		}
		// After four paid continues the price stays at 400, but the pay button is swapped for its
		// disabled twin while the video still works once.
		Assert.Contains("coins 250 | continue panel (cost 400)", Die());
		Assert.True(Shown("payDisabledButton"));
		Assert.False(Shown("payButton"));
		Run("tap watchAdButton", "wait 240");
		// With both kinds of continue used, the next death goes straight to the end screen.
		string s = Die();
		Assert.Contains("end screen", s);
		Assert.DoesNotContain("continue panel", s);
	}

	[Fact]
	public void PayTappedWhileThePanelStillGrowsLeavesItToOpenAtTheNextDeath()
	{
		Save("total coins", 1000);
		StartRun();
		// Kills the runner directly, not through Die, so the test can step one frame at a time and
		// tap pay while the panel is still growing in.
		GameController.instance.character.die("test death");
		while (!Run("wait 1").Contains("continue panel")) { }
		// The 50 coins are taken at once, yet the test expects the panel to appear again at the
		// next death with the doubled cost of 100.
		Assert.Contains("coins 950", Run("tap payButton"));
		Run("wait 240");
		Assert.Contains("continue panel (cost 100)", Die());
	}

	[Fact]
	public void NoReadyVideoHidesTheWatchButtonTillOneIsReady()
	{
		// Launch stays on the title, which waits 240 frames before start can be tapped.
		Launch();
		Run("wait 240");
		// uses up the video fetched at the intro, as a network with none to give leaves it
		Heyzap.HZIncentivizedAd.Show();
		Run("tap pressStartButton", "wait 60");
		Assert.Contains("continue panel", Die());
		Assert.True(Shown("adUnavailableButton"));
		Assert.False(Shown("watchAdButton"));

		// A video becomes ready, but the open panel picks it up only after it is reopened, here by
		// going through the store and back.
		Heyzap.HZIncentivizedAd.Fetch();
		Run("tap payButton");
		Assert.Contains("continue panel", Run("back", "wait 5"));
		Assert.True(Shown("watchAdButton"));
		Assert.False(Shown("adUnavailableButton"));
	}
}

/// <summary>
/// Checks the three ways into the pause menu (cog, back key, the app being paused) and its resume,
/// restart and exit buttons.
/// </summary>
public class PauseMenuTests : ScreensTest
{
	[Fact]
	public void CogBackOrBackgroundPausesAndTheMenuResumesRestartsOrExits()
	{
		StartRun();
		Assert.Contains("pause menu | paused", Run("tap cog"));
		Assert.DoesNotContain("pause", Run("tap resumeButton"));
		Assert.Contains("pause menu | paused", Run("back"));
		Run("tap resumeButton");
		Assert.Contains("pause menu | paused", Run("pause"));
		// The old controller is kept so the test can prove restart built a fresh one with score
		// reset to 0.
		GameController old = GameController.instance;
		Assert.Equal("scene game | score 0 | best 0 | coins 0", Run("tap restartButton", "wait 20"));
		Assert.NotSame(old, GameController.instance);
		Run("tap cog");
		Assert.Contains("end screen", Run("tap exitButton"));
	}
}

public class EndScreenTests : ScreensTest
{
	[Fact]
	public void ShowsScoreAndBestReportsItAndPlaysAgain()
	{
		using WebServer web = new WebServer();
		// An ad config that shows an ad on every end screen from the first game, so the end
		// screen's ad call can be checked.
		web.Serve("/dev/vault/admob_config.xml", "<ads><config><display>onEndScreen</display><start>0</start><frequency>1</frequency></config></ads>");
		Save("total coins", 60);
		Launch();
		// The config must have arrived before the run, or the game would play under its defaults.
		web.WaitFor("admob_config");
		// After 240 title frames and 2660 game frames the runner has scored 5 and died on its own.
		Run("wait 240", "tap pressStartButton", "wait 2660");
		Assert.Contains("score 5 | best 5 | coins 60 | end screen", Run("tap continueExitButton", "wait 50"));
		Assert.Equal(5, PlayerPrefs.GetInt("best score"));
		Assert.Equal(1f, Engine.Find("circle").transform.localScale.x);
		Assert.True(Shown("endScoreText") && Shown("bestText") && Shown("jungleBg"));
		Assert.Contains("Main.submitScore(\"YOUR_LEADERBOARD_ID\", 5)", Log);
		// A score of 5 is reported under the 0-9 bucket.
		Assert.Contains("Main.reportScreenView(\"End Screen: score: 0-9\")", Log);
		Assert.Matches("Heyzap: (interstitial|video) ad shown", Log);
		// 60 coins cover the 50 of the first locked character, so the new sign shows.
		Assert.True(Shown("newSign"));
		Assert.Equal("scene game | score 0 | best 5 | coins 60", Run("tap playButton", "wait 20"));
	}

	/// <summary>
	/// Character costs run 50, 300, 600, 1000 and 2000, and only the next locked one matters: with
	/// unlocked1 saved, 299 is short of 300, while with all five unlocked even 5000 shows nothing.
	/// </summary>
	[Theory]
	[InlineData(49, 0, false)]
	[InlineData(50, 0, true)]
	[InlineData(299, 1, false)]
	[InlineData(300, 1, true)]
	[InlineData(5000, 5, false)]
	public void NewSignOnlyWhenALockedCharacterIsAffordable(int coins, int unlocked, bool shown)
	{
		for (int i = 1; i <= unlocked; i++)
		{
			Save("unlocked" + i, 1);
		}
		ToEndScreen(coins);
		Assert.Equal(shown, Shown("newSign"));
	}
}

public class CharacterSelectTests : ScreensTest
{
	/// <summary>
	/// Buying the second character for 50 of 60 coins leaves 10, saves it as unlocked and selected,
	/// and reports the one-character achievement but not the all-characters one.
	/// </summary>
	[Fact]
	public void BrowseBuyPlayOrOpenTheStore()
	{
		ToEndScreen(60);
		Assert.Contains("character mode: King Edward", Run("tap characterButton", "wait 30"));
		Assert.Contains("character mode: Mr Fish", Run("tap rightArrowButton", "wait 25"));
		// Browsing onto a locked character does not change the saved choice.
		Assert.Equal(0, PlayerPrefs.GetInt("character"));
		Assert.Contains("coins 10", Run("tap selectButton"));
		Assert.Equal(10, PlayerPrefs.GetInt("total coins"));
		Assert.Equal(1, PlayerPrefs.GetInt("unlocked1"));
		Assert.Equal(1, PlayerPrefs.GetInt("character"));
		Assert.True(Shown("funFair"));
		Assert.Contains("Main.reportAchievement(\"VAULT_UNLOCK_A_CHARACTER\")", Log);
		Assert.DoesNotContain("ALL_CHARACTERS", Log);
		// The next character costs 300, more than the 10 coins left, so select opens the store.
		Run("wait 61", "tap rightArrowButton", "wait 25");
		Assert.Contains("store", Run("tap selectButton"));
		Assert.DoesNotContain("store", Run("back"));
		Assert.DoesNotContain("character mode", Run("tap backButton", "wait 30"));
		// The character image reopens the selector on the character just bought.
		Assert.Contains("character mode: Mr Fish", Run("tap characterImageButton", "wait 30"));
		Assert.Equal("scene game | score 0 | best 0 | coins 10", Run("tap selectButton", "wait 20"));
		Assert.Equal(1, GameController.instance.characterSelected);
	}

	/// <summary>
	/// Reads the number shown by the cost text of the character on screen.
	/// </summary>
	static int Cost() => Engine.Find("characterCostText").GetComponent<TextComponent>().value;

	/// <summary>
	/// With only the last character unlocked, left at the first stops there, and each locked one
	/// shows its cost without being saved. The last has no cost shown and is saved as 5. Right at
	/// the end stops, and stepping back to a locked one keeps 5 saved.
	/// </summary>
	[Fact]
	public void ArrowsStopAtTheEndsShowCostsAndSaveOnlyUnlockedChoices()
	{
		Save("unlocked5", 1);
		ToEndScreen();
		Run("tap characterButton", "wait 30");
		Assert.Contains("character mode: King Edward", Run("tap leftArrowButton", "wait 25"));
		foreach (int cost in new[] { 50, 300, 600, 1000 })
		{
			Run("tap rightArrowButton", "wait 25");
			Assert.Equal(cost, Cost());
			Assert.Equal(0, PlayerPrefs.GetInt("character"));
		}
		Assert.Contains("character mode: Chairman Meow", Run("tap rightArrowButton", "wait 25"));
		Assert.False(Shown("cost"));
		Assert.Equal(5, PlayerPrefs.GetInt("character"));
		Assert.Contains("character mode: Chairman Meow", Run("tap rightArrowButton", "wait 25"));
		Assert.Contains("character mode: Dave", Run("tap leftArrowButton", "wait 25"));
		Assert.Equal(5, PlayerPrefs.GetInt("character"));
		Run("tap backButton", "wait 30");
		Assert.Contains("character mode: Chairman Meow", Run("tap characterButton", "wait 30"));
	}

	/// <summary>
	/// Four characters owned and the fourth selected, so one right arrow reaches the last one at
	/// 2000, spending every coin.
	/// </summary>
	[Fact]
	public void BuyingTheLastCharacterFor2000ReportsAllUnlocked()
	{
		for (int i = 1; i <= 4; i++)
		{
			Save("unlocked" + i, 1);
		}
		Save("character", 4);
		ToEndScreen(2000);
		Run("tap characterButton", "wait 30", "tap rightArrowButton", "wait 25");
		Assert.Equal(2000, Cost());
		Assert.Contains("coins 0", Run("tap selectButton"));
		Assert.Contains("Main.reportAchievement(\"VAULT_UNLOCK_ALL_CHARACTERS\")", Log);
	}
}

public class EndScreenServicesTests : ScreensTest
{
	/// <summary>
	/// Gives the sprite name of a button, which shows its signed-in or signed-out state.
	/// </summary>
	static string Sprite(string button) => Engine.Find(button).GetComponent<SpriteRenderer>().sprite.name;

	/// <summary>
	/// While signed in, the buttons call the services, and remove ads without a paid purchase saves
	/// nothing. Signing out swaps the button sprites, and highscores then asks to sign in. A paid
	/// purchase saves "true".
	/// </summary>
	[Fact]
	public void ServicesWhenSignedInElseSignInShareAndNoAds()
	{
		ToEndScreen();
		Run("tap achievementsButton", "tap highscoresButton", "tap shareButton", "tap noAdsButton");
		Assert.Contains("Main.showAchievements()", Log);
		Assert.Contains("Main.showLeaderboard(\"YOUR_LEADERBOARD_ID\")", Log);
		Assert.Contains("Main.openSharePanel(", Log);
		Assert.Contains(" 0 at Vault", Log);
		Assert.Contains("Main.removeAds()", Log);
		Assert.Equal("", PlayerPrefs.GetString("AdsRemoved"));
		Run("tap googleButton", "wait 1");
		Assert.Contains("Main.googlePlayServicesSignOut()", Log);
		Assert.Equal("achievementButton2", Sprite("achievementsButton"));
		Assert.Equal("leaderboardButton2", Sprite("highscoresButton"));
		Run("tap highscoresButton", "wait 1");
		Assert.Contains("Main.leaderboardUserSignIn()", Log);
		Assert.Equal("leaderboardButton0", Sprite("highscoresButton"));
		Main.Paid = true;
		Run("tap noAdsButton");
		Assert.Equal("true", PlayerPrefs.GetString("AdsRemoved"));
	}
}

public class BackKeyTests : ScreensTest
{
	/// <summary>
	/// The back key closes whichever layer is on top: pause toggles, then store, continue panel,
	/// character select, and finally the end screen returns to the title.
	/// </summary>
	[Fact]
	public void BackTogglesPauseAndStepsBackThroughTheScreens()
	{
		StartRun();
		Assert.Contains("pause menu | paused", Run("back"));
		Assert.DoesNotContain("pause", Run("back"));
		Die();
		Assert.Contains("store", Run("tap payButton"));
		string s = Run("back");
		Assert.Contains("continue panel", s);
		Assert.DoesNotContain("store", s);
		s = Run("back");
		Assert.Contains("end screen", s);
		Assert.DoesNotContain("continue panel", s);
		Assert.Contains("character mode", Run("wait 50", "tap characterButton", "wait 30"));
		Assert.DoesNotContain("character mode", Run("back"));
		Assert.Equal("scene title_screen", Run("back", "wait 20"));
	}
}
