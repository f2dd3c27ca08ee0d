// A game started as the example starts it, with its own PlayerPrefs, log and database files.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

class Game
{
	public readonly string dir = Directory.CreateTempSubdirectory("game").FullName;
	readonly Host host;
	int flown;

	/// <param name="prefs">PlayerPrefs already saved, as JSON; a returning player has a name.</param>
	/// <param name="database">The database's JSON; the example's when null.</param>
	public Game(string prefs = "{\"name\":\"Tester\",\"playerid\":\"1\"}", string database = null)
	{
		File.WriteAllText(Path.Combine(dir, "prefs.json"), prefs);
		string db = Path.Combine(dir, "database.json");
		File.WriteAllText(db, database ?? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "database.json")));
		Environment.SetEnvironmentVariable("FIREBASE_DATABASE_URL", db);
		host = new Host(Path.Combine(dir, "prefs.json"), Path.Combine(dir, "player.log"));
		Do("frames 2");
	}

	public string Do(params string[] commands) => string.Concat(commands.Select(host.Do));

	public static GameObject Bird => GameObject.FindGameObjectWithTag("Player");

	public string Log => File.ReadAllText(Path.Combine(dir, "player.log"));

	/// <summary>Starts a run and flies it for the frames, flapping toward the next pipe gap.</summary>
	public void Fly(int frames)
	{
		if (BirdMove.start) Do("press BirdMove.clickstart", "frames 2");
		for (int i = 0; i < frames && !BirdMove.dead; i++)
		{
			Vector3 p = Bird.transform.position;
			GameObject next = GameObject.FindGameObjectsWithTag("Pipe Holder").Where(h => h.transform.position.x > p.x - 0.4f).OrderBy(h => h.transform.position.x).First();
			float gap = next.transform.Cast<Transform>().Average(t => t.position.y);
			// A tap flaps in the second frame after it: one tap at a time.
			if (flown++ % 3 == 0 && (BirdMove.forwardSpeed == 0 || p.y < gap - 0.35f && Bird.GetComponent<Rigidbody2D>().velocity.y <= 0)) Do(BirdMove.ChangeCont ? "tap left" : "tap right");
			Do("frames 1");
		}
	}

	/// <summary>Waits for what a database answer's continuation sets off the main thread.</summary>
	public void Until(Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			Do("frames 1");
			Thread.Sleep(5);
		}
	}
}
