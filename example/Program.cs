/*
 * Starts the host with the GAME_SEED seed, or 1 when that is missing or not a number, then answers
 * each non-blank input line, printing the command list whenever Run returns null.
 */
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		int seed;
		if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seed))
		{
			seed = 1;
		}
		Host.Start(seed);
		Console.WriteLine(Host.Status());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0)
			{
				continue;
			}
			Console.WriteLine(Host.Run(line) ?? "commands: wait N, down, up, tap NAME, back, pause, resume");
		}
	}
}
