/*
 * Plays runs through the host's commands and checks the level layout, scoring, the pole's hold and
 * release, each death path, continues, items with their saved counters and achievements, and the
 * chunk parser. Tests place the runner with Put, wait single steps until a condition holds, then
 * read game state, PlayerPrefs, the console log and the status line that Run returns. Reach, Item
 * and PutAt work together: Reach brings the level up to a platform, Item finds an object on that
 * platform and PutAt sets the runner on the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RunTests : GameTest
{
	static GameController Gc => GameController.instance;
	static Character Ch => Gc.character;

	static void Put(float x, float y)
	{
		Ch.transform.position = new Vector3(x, y, 0);
	}

	// the runner high over platform k (nothing falls here), while the level catches up with it
	void Reach(int k)
	{
		Put(Gc.platforms[k].xPos + 0.2f, Gc.platforms[k].yPos + 20);
		// Waits one step for each platform still ahead of k, plus four; with platformNumber 4 and
		// k 13 that is 13 steps.
		Run("wait " + (k + 4 - Gc.platformNumber));
	}

	// the live item of that kind on platform k
	static T Item<T>(int k) where T : Component
	{
		Platform p = Gc.platforms[k];
		// A platform of length n spans n × 1.5 units from xPos. The first match in Engine.Objects
		// order wins, and First throws when no active item of that kind lies in the span.
		return Engine.Objects.Select(o => o.GetComponent<T>()).First(c => c != null && c.gameObject.activeInHierarchy && c.transform.position.x >= p.xPos && c.transform.position.x <= p.xPos + p.length * 1.5f);
	}

	static void PutAt(Component c, float dx = 0, float dy = 0)
	{
		Put(c.transform.position.x + dx, c.transform.position.y + dy);
	}

	string WaitFor(Func<bool> done)
	{
		string status = Host.Status();
		// At most 20000 single steps. It returns the last step's status, or the current status
		// when done already holds. Reaching the cap fails nothing here, so the caller's asserts
		// must catch it.
		for (int i = 0; i < 20000 && !done(); i++)
		{
			status = Run("wait 1");
		}
		return status;
	}

	static string Sounds => string.Join(" ", SoundManager.instance.gameObject.GetComponents<AudioSource>().Where(a => a.clip != null).Select(a => a.clip.name));

	[Fact]
	public void ARunReadsTheChunksLaysOutTheLevelAndScoresEachPlatformPassed()
	{
		StartRun();
		Assert.Equal(Enumerable.Range(1, 21), Gc.orderedChunks.Select(c => c.difficulty));
		// The first platform is 26 cells while the tutorial is shown; after the tutorial has been
		// seen it is 12, as the tutorial test checks.
		Assert.Equal(26, Gc.platforms[0].length);
		Assert.NotNull(Engine.Find("tutorial"));
		Assert.True(Gc.platforms.Count > 100);
		// chunk d (two platforms, a gap of 3 cells and one cell lower) laid out at 1.5 units a cell
		Assert.Equal(Gc.platforms[10].xPos + 12, Gc.platforms[11].xPos, 3);
		// The 12 units are eight cells at 1.5 units each: the five cells of platform 10 plus the
		// three-cell gap. The one-cell drop is 1.5 units.
		Assert.Equal(Gc.platforms[10].yPos - 1.5f, Gc.platforms[11].yPos);

		// With no input, 1700 steps take the runner past four platforms and raise the speed. By
		// then objects are built only up to platform 7, and platform 1 behind the runner is
		// switched off.
		Assert.Equal("scene game | score 3 | best 0 | coins 0", Run("wait 1700"));
		Assert.Equal(4, Gc.platformNumber);
		Assert.Equal(1, PlayerPrefs.GetInt("has passed easy mode"));
		Assert.Equal(1.044f, Time.timeScale, 3);
		Assert.Equal(2.74f, Ch.speed, 3);
		Assert.True(Gc.platforms[7].go != null && Gc.platforms[8].go == null);
		Assert.False(Gc.platforms[1].go.activeSelf);
		Vector3 cam = Camera.main.transform.position;
		Assert.InRange(cam.x - Ch.transform.position.x, 7.5f, 8.5f);
		Assert.Equal(1.5f, cam.y, 1);
	}

	/// <summary>
	/// Short holds leave the tutorial flag at 0. The second hold lasts 55 steps against 30 for the
	/// first, and it sets the flag and removes the tutorial for good, so a relaunch starts with no
	/// tutorial on a 12-cell platform. 0.45 is the standing height that the runner is put back to.
	/// </summary>
	[Fact]
	public void HoldingPlantsThePoleReleasingLetsGoAndALongHoldEndsTheTutorialForGood()
	{
		StartRun();
		Run("down", "wait 10");
		Assert.Equal(Character.STATE.JUMP_HOLD, Ch.state);
		// the pole's swing lifts the runner: followed through code
		Put(Ch.transform.position.x, 3);
		Run("wait 20", "up", "wait 2");
		Assert.Equal(Character.STATE.JUMP_RELEASE, Ch.state);
		Assert.Equal(0, PlayerPrefs.GetInt("has seen tutorial"));
		Put(Ch.transform.position.x, 0.45f);
		Run("wait 2");
		Assert.Equal(Character.STATE.RUNNING, Ch.state);

		Run("wait 20", "down", "wait 10");
		Put(Ch.transform.position.x, 3);
		Run("wait 45", "up", "wait 20");
		Assert.Equal(1, PlayerPrefs.GetInt("has seen tutorial"));
		Assert.Null(Engine.Find("tutorial"));

		Relaunch();
		Run("wait 240", "tap pressStartButton", "wait 60");
		Assert.Null(Engine.Find("tutorial"));
		Assert.Equal(12, Gc.platforms[0].length);
	}

	/// <summary>
	/// Each row saves a different character, so the debris sprite, piece count and cry differ with
	/// it; null with 0 means that character leaves no debris.
	/// </summary>
	[Theory]
	[InlineData("balloon", 0, "died from red ball", "headband0", 1, "vocal[1245]")]
	[InlineData("bump", 1, "NEW DEATH: bump against side of platform", null, 0, "fish[12]")]
	[InlineData("pad", 2, "died from colliding side of jump pad", "botDebris0", 10, "flash")]
	[InlineData("pole", 3, "died from colliding pole in the air", "briefcaseDebris0", 6, "vocal[1245]")]
	[InlineData("backward", 4, "died from vaulting backward", "reaperDebris", 1, "vocal[1245]")]
	[InlineData("fall", 5, "died from falling too low", "catDebris", 1, "kitty[12]")]
	public void EachDeathOpensTheContinuePanel80StepsLater(string cause, int character, string message, string debris, int debrisCount, string vocal)
	{
		Save("character", character);
		StartRun();
		Action everyFrame = null;
		switch (cause)
		{
			case "bump":
				Reach(13);
				// The runner stands at platform 13's height half a unit before platform 14, so
				// running on carries it into platform 14's side.
				Put(Gc.platforms[14].xPos - 0.5f, Gc.platforms[13].yPos + 0.45f);
				break;
			case "pad":
				Reach(19);
				PutAt(Item<JumpPad>(19), 0.75f, -0.3f);
				break;
			case "pole":
			case "backward":
				// the pole's swing is followed through code: lift the runner, then let go and swing the
				// pole into the platform ahead (Update re-places it in frames with no physics step), or move back
				Run("down", "wait 5");
				Put(Ch.transform.position.x, 3);
				Run("wait 15", cause == "pole" ? "up" : "wait 1", "wait 10");
				Platform ahead = Gc.platforms[Gc.platformNumber];
				if (cause == "pole")
				{
					// WaitFor runs this before each step, so the pole stays inside the platform
					// ahead until the death is seen.
					everyFrame = () => Ch.pole.transform.position = new Vector3(ahead.xPos + 1, ahead.yPos - 1, 0);
				}
				else
				{
					Ch.GetComponent<Rigidbody2D>().velocity = new Vector2(-5, 0);
				}
				break;
			case "fall":
				Put(Ch.transform.position.x, -1);
				break;
		}
		WaitFor(() =>
		{
			everyFrame?.Invoke();
			return Ch.deadTimer > 0;
		});
		Assert.Contains(message, Log);
		List<GameObject> pieces = Engine.Objects.Where(o => o.name.StartsWith("characterDebris") && o.activeInHierarchy).ToList();
		Assert.Equal(debrisCount, pieces.Count);
		Assert.Equal(debris, pieces.Select(o => o.GetComponent<SpriteRenderer>().sprite.name).FirstOrDefault());
		WaitFor(() => Ch.deadTimer >= 12);
		// By deadTimer 12 the cry is set on a sound source; the word boundary keeps a longer clip
		// name from matching.
		Assert.Matches("sound/" + vocal + "\\b", Sounds);
		Assert.DoesNotContain("continue panel", WaitFor(() => Ch.deadTimer >= 79));
		// The panel opens exactly at deadTimer 80, not at 79, and the first continue costs 50.
		Assert.EndsWith("continue panel (cost 50) | runner down", WaitFor(() => Ch.deadTimer >= 80));
	}

	/// <summary>
	/// One ad continue and four paid ones, the paid ones using all 750 saved coins, are allowed;
	/// the sixth death goes to the end screen instead.
	/// </summary>
	[Fact]
	public void WithNoContinueLeftADeathOpensTheEndScreen()
	{
		Save("total coins", 750);
		StartRun();
		string[] continues = { "watchAdButton", "payButton", "payButton", "payButton", "payButton" };
		foreach (string button in continues)
		{
			Put(Ch.transform.position.x, -1);
			Assert.Contains("continue panel", WaitFor(() => Ch.deadTimer >= 80));
			Run("wait 10", "tap " + button);
			WaitFor(() => Ch.restartingTimer == 0);
		}
		Put(Ch.transform.position.x, -1);
		string status = WaitFor(() => Ch.deadTimer >= 80);
		Assert.Contains("coins 0 | end screen", status);
		Assert.DoesNotContain("continue panel", status);
	}

	/// <summary>
	/// Each saved counter starts one below its threshold (100 hoops, 50 pad jumps, 50 balloon
	/// deaths) and the session coins start at 59, so a single event reaches each achievement.
	/// </summary>
	[Fact]
	public void ItemsCountAndReportTheirAchievementsAtTheirThresholds()
	{
		Save("hoops", 99);
		Save("pad jumps", 49);
		Save("balloon deaths", 49);
		StartRun();
		Gc.totalCoinsInSession = 59;

		Reach(8);
		PutAt(Item<Coin>(8));
		Run("wait 2");
		PutAt(Item<Coin>(8), 1.5f);
		Assert.Contains("coins 2", Run("wait 2"));
		Assert.Equal(2, PlayerPrefs.GetInt("total coins"));
		// Two coins take the session to 61, and the report of the 60-coin achievement appears only
		// once.
		Assert.Single(Regex.Matches(Log, "VAULT_COLLECT_60_COINS_IN_A_GAME"));

		Reach(36);
		int score = Gc.scoreValue;
		PutAt(Item<Hoop>(36), -0.4f, -0.9f);
		Assert.Contains("score " + (score + 2), Run("wait 2"));
		Assert.Equal(100, PlayerPrefs.GetInt("hoops"));
		Assert.Contains("Main.reportAchievement(\"VAULT_GO_THROUGH_100_HOOPS\")", Log);

		Reach(38);
		Platform quaking = Gc.platforms[38];
		// Standing 4 units into platform 38 for 30 steps starts its collapse: the quake sound
		// plays and the platform sinks more than 0.2 below its laid-out height.
		Put(quaking.xPos + 4, quaking.yPos + 0.45f);
		Run("wait 30");
		Assert.Same(quaking, Gc.collapsingPlatform);
		Assert.Contains("sound/quake", Sounds);
		Assert.True(quaking.go.transform.position.y < quaking.yPos - 0.2f);

		Reach(59);
		Assert.Null(Gc.collapsingPlatform);
		Hoop missed = Item<Hoop>(59);
		// With the runner 0.4 to the right instead of 0.4 to the left, it misses the hoop: the
		// sprite turns, the missed sound plays and the hoop count stays at 100.
		PutAt(missed, 0.4f, -0.9f);
		Run("wait 4");
		Assert.StartsWith("hoopRotation", missed.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Contains("sound/hoop_missed", Sounds);
		Assert.Equal(100, PlayerPrefs.GetInt("hoops"));

		Reach(111);
		PutAt(Item<JumpPad>(111), 0.75f, 0.45f);
		Run("wait 3");
		Assert.Equal(17.5f, Ch.GetComponent<Rigidbody2D>().velocity.y);
		Assert.Equal(Character.STATE.JUMP_RELEASE, Ch.state);
		Assert.Equal(50, PlayerPrefs.GetInt("pad jumps"));
		Assert.Contains("Main.reportAchievement(\"VAULT_50_JUMPS_ON_PADS\")", Log);

		Reach(137);
		PutAt(Item<Mine>(137));
		// Touching a mine downs the runner and counts as a balloon death.
		Assert.Contains("runner down", Run("wait 2"));
		Assert.Equal(50, PlayerPrefs.GetInt("balloon deaths"));
		Assert.Contains("Main.reportAchievement(\"VAULT_50_DEATHS_ON_BALLOONS\")", Log);
	}

	/// <summary>
	/// Holds the runner 200 units above platform 101 and steps until the score reaches 100, reading
	/// only the log added in each step. Each VAULT_SCORE report must name the score of that same
	/// step, and only 10, 25, 50 and 100 may appear.
	/// </summary>
	[Fact]
	public void ScoreAchievementsAreReportedAt10_25_50And100()
	{
		StartRun();
		List<int> reported = new List<int>();
		Put(Gc.platforms[101].xPos + 1, 200);
		while (Gc.scoreValue < 100)
		{
			int before = Log.Length;
			Run("wait 1");
			foreach (Match m in Regex.Matches(Log.Substring(before), "VAULT_SCORE_(\\d+)"))
			{
				Assert.Equal(Gc.scoreValue, int.Parse(m.Groups[1].Value));
				reported.Add(Gc.scoreValue);
			}
		}
		Assert.Equal(new[] { 10, 25, 50, 100 }, reported);
	}

	/// <summary>
	/// The 50 saved coins pay for exactly the first continue. The runner restarts near x 0.78 at
	/// standing height, paused, and the countdown shows countdown0, then countdown1 after 60 steps
	/// and countdown2 after 170. Ten steps later play resumes with the pre-death time scale.
	/// </summary>
	[Fact]
	public void AContinuedRunRestartsOnThePlatformAfterAPausedCountdown()
	{
		Save("total coins", 50);
		StartRun();
		float timeScale = Time.timeScale;
		Put(Ch.transform.position.x, -1);
		WaitFor(() => Ch.deadTimer >= 80);
		Assert.EndsWith("coins 0 | countdown | paused", Run("wait 10", "tap payButton", "wait 1"));
		Assert.InRange(Ch.transform.position.x, 0.75f, 0.81f);
		Assert.Equal(0.45f, Ch.transform.position.y, 3);
		SpriteRenderer number = Gc.countdown.GetComponent<SpriteRenderer>();
		Assert.Equal("countdown0", number.sprite.name);
		Run("wait 60");
		Assert.Equal("countdown1", number.sprite.name);
		Assert.EndsWith("countdown | paused", Run("wait 110"));
		Assert.Equal("countdown2", number.sprite.name);
		Assert.Equal("scene game | score 0 | best 0 | coins 0", Run("wait 10"));
		Assert.Equal(timeScale, Time.timeScale);
		Run("wait 30");
		Assert.Equal(Character.STATE.RUNNING, Ch.state);
		Assert.True(Ch.transform.position.x > 1.5f);
	}

	static string Describe(ChunkTemplate chunk)
	{
		// Each platform is written as length+gap^height change, followed by its items as name x,y,
		// with the rotation when it is not 0 and "flipped" when set. For example, 5+3^-1 is five
		// cells, then a gap of three, with the next platform one cell lower.
		return string.Join(" ", chunk.platforms.Select(p => p.length + "+" + p.nextGap + "^" + p.nextHeightGap + "[" + string.Join("|", p.items.Select(t => t.name + " " + t.xT + "," + t.yT + (t.rotation != 0 ? " " + t.rotation : "") + (t.flipped ? " flipped" : ""))) + "]"));
	}

	[Theory]
	[InlineData(3, "5+3^-1[coin 1,-1|coin 2,-1] 5+0^0[coin 1,-1|coin 2,-1]")]
	[InlineData(4, "4+3^0[coin 1,-1] 3+2^0[coin 0,-1] 2+0^0[]")]
	[InlineData(10, "9+0^0[collapse 4,0]")]
	[InlineData(15, "6+3^0[jump_pad 2,0|coin 7,-1|coin 8,-1] 5+0^0[]")]
	[InlineData(19, "2+3^0[] 2+3^-1[hoop 0,-1] 3+0^0[]")]
	public void LevelChunksParseFromTheirFiles(int index, string expected)
	{
		StartRun();
		Assert.Equal(expected, Describe(Gc.orderedChunks[index]));
	}

	[Theory]
	[InlineData(10, "p:10", "spike**+,spike*,spike***,spike+", "10+0^0[spike 0,0 180 flipped|spike 1,0 -90|spike 2,0 90|spike 3,0 flipped]")]
	[InlineData(4, "-:5,p:3", "coin:2,-,coin:2", "3+0^0[coin 0,-1|coin 2,-1]")]
	[InlineData(10, "-:6,p:3,-:1,p:4,-:6", "-:10,coin", "4+2^1[coin 0,0] 3+0^0[]")]
	public void ChunkLayersParseCellsWrapsGapsAndMarks(int w, string tiles, string items, string expected)
	{
		// Tiles are read before items. In the last row the 20 cells wrap into two rows of 10: the
		// four-cell run on the second row comes first with the coin on its cell 0, and the
		// three-cell run on the first row follows two cells on and one cell up.
		ChunkTemplate chunk = new ChunkTemplate();
		chunk.readTileLayerXml(tiles, w);
		chunk.readLayerXml(items, w);
		Assert.Equal(expected, Describe(chunk));
	}
}
