/*
 * Tests the title screen's sound toggle and exit prompt, the cross-promotion popup and the ad
 * schedule read from an ad config. ServicesTest gives each test its own WebServer, which answers
 * the game's requests, and stops it before the base cleanup. Net waits for a number of requests
 * and then runs a frame. Games plays whole games from the title through EndGame and marks each one
 * in which an ad was shown.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using com.ralnozo.unityplugins;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	static bool TitleMusic()
	{
		SoundManager sm = SoundManager.instance;
		// Music counts as playing only when the manager's flag is set and one of its sources is
		// actually playing the title clip.
		return sm.musicIsPlaying && sm.gameObject.GetComponents<AudioSource>().Any(a => a.clip == sm.musicTitleAudioClip && a.isPlaying);
	}

	[Fact]
	public void TitlePlaysMusicTheCogTogglesSoundAcrossLaunchesBackAsksToExitAndStartFadesIntoTheGame()
	{
		Launch();
		Run("wait 240");
		Assert.True(TitleMusic());
		// The cog switches music and sound effects off together, and both settings are saved as 0.
		Run("tap cogButton", "wait 20");
		Assert.False(SoundManager.instance.musicIsPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("music enabled"));
		Assert.Equal(0, PlayerPrefs.GetInt("sfx enabled"));

		// Relaunching keeps the saved settings, so the title stays silent until the cog turns both
		// back on.
		Relaunch();
		Run("wait 240");
		Assert.Equal(0, SoundManager.instance.sfxEnabled);
		Assert.False(TitleMusic());
		Run("tap cogButton");
		Assert.True(TitleMusic());
		Assert.Equal(1, PlayerPrefs.GetInt("sfx enabled"));
		Assert.Equal(1, PlayerPrefs.GetInt("music enabled"));

		Run("back");
		Assert.Contains("Main.showExitConfirm()", Log);
		// Start begins a fade, so the scene is still the title right after the tap and is the game
		// 15 frames later.
		Assert.Equal("scene title_screen", Run("tap pressStartButton"));
		Assert.StartsWith("scene game", Run("wait 15"));
	}
}

public abstract class ServicesTest : GameTest
{
	protected readonly WebServer web = new WebServer();

	/// <summary>
	/// The server is stopped and the proxy reset before the base cleanup runs.
	/// </summary>
	public override void Dispose()
	{
		web.Dispose();
		base.Dispose();
	}

	protected int Requests(string part) => web.Count(part);

	// the replies in, then a frame for the coroutines
	protected void Net(string part, int count)
	{
		// Waits until the server has seen count requests whose address contains part.
		web.WaitFor(part, count);
		Run("wait 1");
	}

	// the runner drops below its platform (80 steps to the panel); back on the continue panel leads to the end screen
	protected string EndGame()
	{
		GameController.instance.character.transform.position += new Vector3(0, -1, 0);
		return Run("wait 100", "back", "wait 40");
	}

	/// <summary>
	/// Counts every interstitial or video ad shown so far in the log.
	/// </summary>
	protected int Ads() => Regex.Matches(Log, "Heyzap: (interstitial|video) ad shown").Count;

	// from the title: one char a game, 1 when an ad showed between its start and its end screen
	protected string Games(int n)
	{
		string pattern = "";
		int seen = 0;
		Run("wait 240", "tap pressStartButton");
		for (int i = 0; i < n; i++)
		{
			Run("wait 60");
			EndGame();
			// Compares the total with the one after the last game: a rise during this game writes
			// 1, so ads in games 2 and 4 give "0101".
			pattern += Ads() > seen ? "1" : "0";
			seen = Ads();
			Run("tap playButton");
		}
		return pattern;
	}
}

public class CrossPromotionTests : ServicesTest
{
	static readonly byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 64, 0, 0, 0, 200 };

	/// <summary>
	/// The first slot has an image but no link or package; slots a to d each have an image served
	/// and a game link. Every cross-promotion list request gets start, frequency and a 24-hour
	/// reset.
	/// </summary>
	void Serve(int start, int frequency)
	{
		string slots = "<slot image=\"http://cdn.example/e.png\"/>";
		foreach (string g in new[] { "a", "b", "c", "d" })
		{
			slots += "<slot image=\"http://cdn.example/" + g + ".png\" url=\"http://game.example/" + g + "\" packageName=\"com.studio." + g + "\"/>";
			web.Serve("/" + g + ".png", png);
		}
		web.Serve("/interchange/crosspromotion/xml/", "<crossPromotion start=\"" + start + "\" frequency=\"" + frequency + "\" reset=\"24\">" + slots + "</crossPromotion>");
	}

	// the list, then (with banners) the three banners not installed and the chosen one's again
	void Open(bool first, bool banners)
	{
		// The counts are taken before launching so the waits below are for this launch's own
		// requests.
		int lists = Requests("crosspromotion"), pngs = Requests(".png");
		if (first) Launch(); else Relaunch();
		// Game a counts as installed, so its slot should never be offered or its banner fetched.
		Main.InstalledPackages.Add("com.studio.a");
		Net("crosspromotion", lists + 1);
		if (banners) Net(".png", pngs + 4);
	}

	[Fact]
	public void PopupShowsAfter70TitleFramesOpensTheGameOrClosesAndMoreGamesOpensTheStudio()
	{
		Serve(1, 1);
		Save("crossPromotionSessionNumber", 1);
		Open(true, true);
		// The popup is not up after 240 title frames but is 40 frames later, and it pauses the
		// title.
		Assert.Equal("scene title_screen", Run("wait 240"));
		Assert.Equal("scene title_screen | popup | paused", Run("wait 40"));
		// Game a is installed, so the popup offers b, and a's banner was never requested.
		Run("tap popup");
		Assert.Contains("OpenURL http://game.example/b", Log);
		Assert.DoesNotContain(web.Requests, r => r.EndsWith("a.png"));

		Open(false, true);
		Assert.Contains("popup", Run("wait 280"));
		Assert.Equal("scene title_screen", Run("tap closeButton", "wait 20"));
		Assert.DoesNotContain("OpenURL http://game.example/c", Log);

		Run("tap pressStartButton", "wait 60");
		Assert.Contains("end screen", EndGame());
		Run("tap ralnozoButton");
		Assert.Contains("OpenURL https://play.google.com/store/apps/developer?id=Ralnozo", Log);
	}

	/// <summary>
	/// With start 2 and frequency 2, every second launch qualifies, and the qualifying ones roll
	/// through b, c and d before wrapping to b. The installed game a and the first slot never
	/// appear.
	/// </summary>
	[Fact]
	public void SlotQualifiesFromStartEveryFrequencySessionsRollsSkipsInstalledGamesAndResetsAfterThePeriod()
	{
		Serve(2, 2);
		Save("crossPromotionSessionNumber", 1);
		string[] slots = { null, "b", null, "c", null, "d", null, "b" };
		for (int i = 0; i < slots.Length; i++)
		{
			Open(i == 0, false);
			Assert.Equal(slots[i] == null ? null : "http://game.example/" + slots[i], CrossPromotion.instance.popupAd?.url);
		}
		Assert.Equal(3, PlayerPrefs.GetInt("crossPromotionRollingCounter"));

		// Moving the last session back by the 24-hour reset period restarts the rolling from b
		// with its counter at 0.
		Save("crossPromotionLastSessionTime", PlayerPrefs.GetInt("crossPromotionLastSessionTime") - 24 * 3600);
		Save("crossPromotionSessionNumber", 10);
		Open(false, false);
		Assert.Equal("http://game.example/b", CrossPromotion.instance.popupAd.url);
		Assert.Equal(0, PlayerPrefs.GetInt("crossPromotionRollingCounter"));
	}
}

public class AdsTests : ServicesTest
{
	// the ios config would turn ads off
	const string Maps = "<config><display>onEndScreen</display><interstitialBalance>1</interstitialBalance></config>"
		+ "<config platform=\"android\"><start>1</start><frequency>2</frequency><start session=\"5\">0</start><frequency session=\"5\">3</frequency><start session=\"9\">3</start></config>"
		+ "<config platform=\"ios\"><enabled>false</enabled></config>";

	void Serve(string config)
	{
		web.Serve("/dev/vault/admob_config.xml", "<ads>" + config + "</ads>");
	}

	[Fact]
	public void PrefetchedVideoShowsOnTheEndScreenAndNoneOnceAdsAreRemoved()
	{
		// With a zero interstitial balance the end-screen ad is a video.
		Serve("<config><display>onEndScreen</display><start>0</start><frequency>1</frequency><interstitialBalance>0</interstitialBalance></config>");
		Launch();
		Net("admob", 1);
		Run("wait 240", "tap pressStartButton", "wait 60");
		EndGame();
		Assert.Contains("Heyzap: video ad shown", Log);
		// Once ads are removed the second game's end screen shows none, so the count stays at 1.
		PlayerPrefs.SetString("AdsRemoved", "true");
		Run("tap playButton", "wait 60");
		EndGame();
		Assert.Equal(1, Ads());
	}

	[Theory]
	[InlineData(Maps, 0, "0101")]
	[InlineData(Maps, 5, "1001")]
	[InlineData(Maps, 9, "0001")]
	[InlineData("<config><enabled>false</enabled><start>0</start><frequency>1</frequency></config>", 0, "000")]
	[InlineData(null, 0, "001001")] // 404: the defaults
	public void GamesCountFromTheStartOfTheHighestSessionNotAboveThisOneForThisPlatform(string config, int session, string pattern)
	{
		if (config != null) Serve(config);
		Save("sessionNumber", session);
		Launch();
		Net("admob", 1);
		Assert.Equal(pattern, Games(pattern.Length));
	}

	[Fact]
	public void TimeModeCountsSecondsSinceLaunchAndSinceTheLastAd()
	{
		// Start and frequency are seconds here: one second after launch the first ad is due, and
		// the next only an hour after it.
		Serve("<config><mode>time</mode><display>onEndScreen</display><start>1</start><frequency>3600</frequency></config>");
		Launch();
		Net("admob", 1);
		Thread.Sleep(2000); // real seconds: start 1 is past by then
		Assert.Equal("10", Games(2));
	}

	[Fact]
	public void OnRestartTheAdWaitsItsDelayAndTheEndScreenShowsNone()
	{
		// the settings' numbers are read the same on a device whose decimal separator is a comma
		CultureInfo culture = CultureInfo.CurrentCulture;
		// With a comma as decimal separator, the delay 0.5 and the balance 0.001 must still be
		// read as fractions.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Serve("<config><display delay=\"0.5\">onRestart</display><start>0</start><frequency>1</frequency><interstitialBalance>0.001</interstitialBalance></config>");
		Launch();
		Net("admob", 1);
		// Twenty frames into the game the half-second delay has not passed, and 20 frames later
		// the ad has shown.
		Run("wait 240", "tap pressStartButton", "wait 20");
		Assert.Equal(0, Ads());
		Run("wait 20");
		Assert.Equal(1, Ads());
		Assert.Contains("Heyzap: video ad shown", Log);
		EndGame();
		Assert.Equal(1, Ads());
		CultureInfo.CurrentCulture = culture;
	}
}
