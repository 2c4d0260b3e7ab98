/*
 * Tests the coin store, purchases, the rewarded-video message, the sound manager's channels and
 * the sprite-drawn text. StoreRunTest gives the runs a way to the end screen. Its helpers read a
 * TextComponent through its visible child digits, their sprites and their x positions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class StoreRunTest : GameTest
{
	protected string DieToEndScreen()
	{
		Die();
		// Leaves the continue panel by its exit and waits 60 frames for the end screen.
		return Run("tap continueExitButton", "wait 60");
	}

	// the digits a text shows now (replaced ones are hidden until destroyed)
	protected static List<GameObject> Digits(TextComponent t)
	{
		List<GameObject> digits = new List<GameObject>();
		for (int i = 0; i < t.transform.childCount; i++)
		{
			GameObject d = t.transform.GetChild(i).gameObject;
			// Only children whose renderer is enabled are counted.
			if (d.GetComponent<Renderer>().enabled)
			{
				digits.Add(d);
			}
		}
		return digits;
	}

	/// <summary>
	/// The sprites come in child order, which for numbers is from the last digit to the first.
	/// </summary>
	protected static Sprite[] Sprites(TextComponent t) => Digits(t).Select(d => d.GetComponent<SpriteRenderer>().sprite).ToArray();

	protected static void AssertXs(TextComponent t, params float[] xs)
	{
		List<GameObject> digits = Digits(t);
		Assert.Equal(xs.Length, digits.Count);
		for (int i = 0; i < xs.Length; i++)
		{
			// The count must match first, then each position is compared to 3 decimal places.
			Assert.Equal(xs[i], digits[i].transform.localPosition.x, 3);
		}
	}

	protected static TextComponent Text(string name) => Engine.Find(name).GetComponent<TextComponent>();
}

public class StoreTests : StoreRunTest
{
	[Fact]
	public void StoreOpensFromTheContinuePanelWithPricesBuysUnpaidAndGoesBackOrToTheTitle()
	{
		StartRun();
		Assert.Contains("continue panel (cost 50)", Die());
		Assert.Contains("| store |", Run("tap payButton"));
		// These are the prices shown before any are fetched from the store.
		Assert.Equal(new[] { "1.99 $", "4.99 $", "9.99 $" }, new[] { 1, 2, 3 }.Select(i => Text("pack" + i + "Price").getStringValue()));
		// Without a paid purchase the buy call is logged but no coins are added.
		Assert.Contains("coins 0 | store", Run("tap pack1Button"));
		Assert.Contains("Main.purchaseConsumableInApp(\"com.ralnozo.vault.buycoins1\")", Log);
		Assert.Contains("continue panel (cost 50)", Run("back", "wait 30"));
		Assert.Contains("| store |", Run("tap payButton"));
		// The cog inside the store leads to the title 15 frames later.
		Assert.Equal("scene title_screen", Run("tap cog", "wait 15"));
	}

	[Fact]
	public void StoreOpensFromCharacterSelectAndBackMakesItsButtonsWorkAgain()
	{
		StartRun();
		DieToEndScreen();
		Assert.Contains("character mode: Mr Fish", Run("tap characterButton", "wait 30", "tap rightArrowButton", "wait 30"));
		Assert.Contains("| store |", Run("tap selectButton"));
		Assert.Equal("4.99 $", Text("pack2Price").getStringValue());
		Assert.Contains("end screen | character mode: Mr Fish", Run("back"));
		// The store is checked gone from the host's status without running any frame.
		Assert.DoesNotContain("store", Host.Status());
		// After back, select opens the store again and the arrows still move, so the selector's
		// buttons are live again.
		Assert.Contains("| store |", Run("tap selectButton"));
		Run("back");
		Assert.Contains("character mode: King Edward", Run("tap leftArrowButton", "wait 30"));
		Assert.DoesNotContain("character mode", Run("tap backButton"));
	}
}

public class PurchaseTests : StoreRunTest
{
	[Fact]
	public void PaidPackAddsItsCoinsSavesThemAndUpdatesTheCounter()
	{
		StartRun();
		// Marks purchases as paid, so buying pack 2 adds its 1500 coins to the 0 the run started
		// with.
		com.ralnozo.unityplugins.Main.Paid = true;
		Die();
		Run("tap payButton");
		Assert.Contains("coins 1500 | store", Run("tap pack2Button"));
		Assert.Equal(StoreMenu.tierQuantities["com.ralnozo.vault.buycoins2"], PlayerPrefs.GetInt("total coins"));
		Assert.Equal(1500, GameController.instance.coinText.getValue());
		Assert.Contains("Main.trackEvent(\"Shop\", \"Purchase completed\", \"com.ralnozo.vault.buycoins2\")", Log);
	}

	[Fact]
	public void PaidRemoveAdsIsSavedAndNoInterstitialShows()
	{
		StartRun();
		com.ralnozo.unityplugins.Main.Paid = true;
		DieToEndScreen();
		Run("tap noAdsButton");
		Assert.Equal("true", PlayerPrefs.GetString("AdsRemoved"));
		// the third fade into the game is the one the default ad rule shows an interstitial on
		Run("tap playButton", "wait 30", "back", "tap restartButton", "wait 30");
		// Splitting on the Game screen view gives one more part than it occurs, so 3 means three
		// fades into the game.
		Assert.Equal(3, Log.Split("Main.reportScreenView(\"Game\")").Length - 1);
		Assert.DoesNotContain("Heyzap:", Log);
	}

	/// <summary>
	/// Known currency codes become a sign on the side they were sent; otherwise a space is put
	/// between the number and the currency.
	/// </summary>
	[Theory]
	[InlineData("1.99 USD", "1.99 $")]
	[InlineData("0.79 GBP", "0.79 £")]
	[InlineData("EUR 0,89", "€ 0,89")]
	[InlineData("120 JPY", "120 ¥")]
	[InlineData("1,99CHF", "1,99 CHF")]
	[InlineData("R$4.99", "R$ 4.99")]
	public void PricesFetchedPutsSignsOrASpaceBetweenNumberAndCurrency(string sent, string shown)
	{
		Launch();
		Run("wait 1");
		// The price table is cleared so the checked price can only come from the message below.
		StoreMenu.tierPrices.Clear();
		// Sends the same message the store plugin would, a JSON object from product id to price
		// text.
		Engine.Find("InAppPurchaseListener").SendMessage("PricesFetched", "{\"com.ralnozo.vault.buycoins1\":\"" + sent + "\"}");
		Assert.Equal(shown, StoreMenu.tierPrices["com.ralnozo.vault.buycoins1"]);
	}
}

public class RewardedVideoTests : StoreRunTest
{
	[Fact]
	public void VideoWatchedMessageContinuesTheRun()
	{
		StartRun();
		Die();
		// sent by the native ad side as a message
		Engine.Find("IcentivizedAdListener").SendMessage("VideoWatched");
		string status = Run("wait 1");
		Assert.Contains("countdown", status);
		Assert.DoesNotContain("continue panel", status);
		Assert.DoesNotContain("runner down", status);
		// The run records that a video was watched and logs the event with an empty label.
		Assert.True(GameController.instance.hasWatchedVideoAd);
		Assert.Contains("Main.trackEvent(\"Continue System\", \"watched ad\", \"\")", Log);
	}
}

public class SoundTests : GameTest
{
	/// <summary>
	/// The manager's six sources: five sound channels and the music source at index 5.
	/// </summary>
	static AudioSource[] Sources => Engine.Find("SoundManager").GetComponents<AudioSource>();

	[Fact]
	public void SavedSettingsOffKeepEverythingSilent()
	{
		PlayerPrefs.SetInt("music enabled", 0);
		PlayerPrefs.SetInt("sfx enabled", 0);
		PlayerPrefs.Save();
		StartRun();
		// With both settings off, none of the six sources plays once the run has started.
		Assert.Equal(6, Sources.Length);
		Assert.All(Sources, s => Assert.False(s.isPlaying));
	}

	[Fact]
	public void FiveChannelsNoDoublesQuakeKeptAndStop()
	{
		Launch();
		Run("wait 240");
		SoundManager sm = SoundManager.instance;
		AudioClip[] clips = { sm.coinAudioClip, sm.hoopAudioClip, sm.jumpPadAudioClip, sm.spendAudioClip, sm.popupAudioClip, sm.unlockAudioClip };
		// played as the game's scripts play them
		foreach (AudioClip c in clips)
		{
			sm.playSound(c);
		}
		AudioSource[] channels = Sources.Take(5).ToArray();
		// Six sounds go into five channels, so the oldest, the coin sound, is dropped and the rest
		// remain.
		Assert.Equal(clips.Skip(1), channels.Select(s => s.clip).OrderBy(c => System.Array.IndexOf(clips, c)));
		sm.playSound(sm.unlockAudioClip);
		// Playing a sound that has only just started does not take a second channel, but after 8
		// frames it does.
		Assert.Single(channels, s => s.clip == sm.unlockAudioClip);
		Run("wait 8");
		sm.playSound(sm.unlockAudioClip);
		Assert.Equal(2, channels.Count(s => s.clip == sm.unlockAudioClip));

		sm.playSound(sm.earthQuakeAudioClip, 0.9f);
		foreach (AudioClip c in clips.Take(5))
		{
			sm.playSound(c);
		}
		// The quake sound keeps its channel while five more sounds play, and stopping it both
		// stops it and clears the clip.
		AudioSource quake = Assert.Single(channels, s => s.clip == sm.earthQuakeAudioClip);
		Assert.True(quake.isPlaying);
		sm.stopSound(sm.earthQuakeAudioClip);
		Assert.False(quake.isPlaying);
		Assert.Null(quake.clip);

		// a looping sound's channel plays the next sounds once
		sm.playSound(sm.unlockAudioClip, 0.8f, true);
		foreach (AudioClip c in clips.Take(5))
		{
			sm.playSound(c);
		}
		Assert.All(channels, s => Assert.False(s.loop));
	}

	[Fact]
	public void TitleMusicFadesOutIntoTheGameMusic()
	{
		Launch();
		Run("wait 240");
		// The music source starts on the title clip at volume 0.8.
		AudioSource music = Sources[5];
		Assert.Equal(SoundManager.instance.musicTitleAudioClip, music.clip);
		Assert.Equal(0.8f, music.volume);
		Run("tap pressStartButton", "wait 12");
		// Start fades the title music out over about 24 frames, then the game clip loops at 0.45.
		Assert.InRange(music.volume, 0.1f, 0.75f);
		Run("wait 12");
		Assert.Equal(0f, music.volume);
		Run("wait 6");
		Assert.Equal(SoundManager.instance.musicGameAudioClip, music.clip);
		Assert.Equal(0.45f, music.volume);
		Assert.True(music.isPlaying && music.loop);
	}
}

public class TextTests : StoreRunTest
{
	[Fact]
	public void NumbersAndStringsAreDrawnAsScaledSpriteDigits()
	{
		PlayerPrefs.SetInt("total coins", 12345);
		PlayerPrefs.Save();
		StartRun();
		TextComponent coins = GameController.instance.coinText;
		// 12345 is drawn as five digit children from the units up, and the text is scaled to 0.8.
		Assert.Equal(new[] { 5, 4, 3, 2, 1 }.Select(n => coins.numberSprites[n]), Sprites(coins));
		Assert.Equal(0.8f, coins.transform.localScale.x, 3);
		TextComponent score = GameController.instance.scoreText;
		Assert.Equal(new[] { score.numberSprites[0] }, Sprites(score));
		TextComponent price = GameController.instance.storeMenu.priceTexts[0];
		price.setStringValue("9.$");
		Sprite[] chars = GlobalSettings.instance.characterSprites;
		// Each character takes its sprite from the shared character table, and the three are 0.875
		// wide in all.
		Assert.Equal(new[] { chars[9], chars[36], chars[39] }, Sprites(price));
		Assert.Equal(0.875f, price.getTotalSize(), 3);
	}

	[Theory]
	[InlineData(TextComponent.ALIGN.CENTER, 0.6f, 0.1f, -0.4f)]
	[InlineData(TextComponent.ALIGN.LEFT, 1.2f, 0.7f, 0.2f)]
	[InlineData(TextComponent.ALIGN.RIGHT, 0f, -0.5f, -1f)]
	public void NumberDigitsSitRightToLeftWithANarrowerOne(TextComponent.ALIGN align, float units, float tens, float hundreds)
	{
		StartRun();
		TextComponent score = GameController.instance.scoreText;
		score.align = align;
		score.setValue(121);
		Assert.Equal(new[] { 1, 2, 1 }.Select(n => score.numberSprites[n]), Sprites(score));
		AssertXs(score, units, tens, hundreds);
	}

	[Theory]
	[InlineData(TextComponent.ALIGN.CENTER, "1.99 $", new[] { -1.015625f, -0.796875f, -0.484375f, -0.046875f, 0.765625f })]
	[InlineData(TextComponent.ALIGN.LEFT, "I.M", new[] { 0.1875f, 0.375f, 0.8125f })]
	[InlineData(TextComponent.ALIGN.LEFT, "W,?A", new[] { 0.1875f, 0.625f, 0.9375f })]
	[InlineData(TextComponent.ALIGN.RIGHT, "A B", new[] { 0f, 0.8125f })]
	public void StringCharactersTakeTheirWidthsUnknownOnesSkipped(TextComponent.ALIGN align, string text, float[] xs)
	{
		StartRun();
		TextComponent price = GameController.instance.storeMenu.priceTexts[0];
		price.align = align;
		price.setStringValue(text);
		AssertXs(price, xs);
	}
}
