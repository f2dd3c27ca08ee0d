// The game's start. Does the host's part of Unity on the engine stand-in: builds the scene, then reads
// one command a line from standard input (see README) until its end. The PlayerPrefs and player log
// files are in the working folder unless the first and second arguments name others.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		var host = new Host(args.Length > 0 ? args[0] : "playerprefs.json", args.Length > 1 ? args[1] : "player.log");
		for (string line; (line = Console.ReadLine()) != null; )
		{
			Console.Write(host.Do(line));
		}
		Engine.Quit();
	}
}
