// The start: does Unity's part for the game. It builds the scenes, runs the frame loop at a fixed
// step and reads commands, one a line, from standard input (see README.md).
using System;

namespace Example
{
	static class Program
	{
		static void Main(string[] args)
		{
			Game game = new Game(Environment.GetEnvironmentVariable("SNOWBALL_DATA"));
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				Console.Write(game.Execute(line));
			}
		}
	}
}
