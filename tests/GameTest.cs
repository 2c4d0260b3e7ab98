// The base of the tests: each test launches the game as the start does, with its own PlayerPrefs
// file, drives it with the start's commands and reads what the console shows.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	readonly string prefsFile = Path.GetTempFileName();

	protected GameTest()
	{
		Console.SetOut(output);
		PlayerPrefs.Path = prefsFile;
		StoreMenu.tierPrices.Clear();
	}

	// what the game and the stand-ins printed so far
	protected string Log => output.ToString();

	protected void Launch(int seed = 1)
	{
		Host.Start(seed);
	}

	// runs the commands; the status line of the last
	protected string Run(params string[] commands)
	{
		string status = null;
		foreach (string c in commands)
		{
			status = Host.Run(c);
			Assert.NotNull(status);
			Assert.DoesNotContain("no active object", status);
		}
		return status;
	}

	// launch, leave the intro, start a run
	protected string StartRun(int seed = 1)
	{
		Launch(seed);
		return Run("wait 240", "tap pressStartButton", "wait 60");
	}

	protected static void Save(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	// ends the run as the game's death paths do (Character.die); the continue panel opens 80 fixed steps later
	protected string Die()
	{
		GameController.instance.character.die("test death");
		return Run("wait 100");
	}

	// a second launch of the game on the same saved data
	protected void Relaunch(int seed = 1)
	{
		StoreMenu.tierPrices.Clear();
		Launch(seed);
	}

	public virtual void Dispose()
	{
		Console.SetOut(console);
		Assert.Empty(Engine.Errors);
		File.Delete(prefsFile);
	}
}
