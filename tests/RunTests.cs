/*
 * Plays a run through the game's scene and checks menu, flight, firing, scoring, pickups, enemies,
 * death, saving and the leaderboard. Each test first calls Sandbox.Run, which re-invokes the same
 * method in a fresh assembly load and returns true, so the outer call returns at once and the body
 * runs only inside that load, with fresh statics. Inside, a Game is built from prefs JSON (and
 * optionally database JSON) and driven with Do command strings, Fly steps and Until waits.
 * Assertions read the scripts' statics, tagged objects, and the text that "show" returns.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of a run, played through the example's scene and commands, and the rules they rest on.</summary>
public class RunTests
{
	static GameObject Put(string prefab, Vector3 at)
	{
		// Gets the template from a prefab field on a scene script instead of loading it by name.
		// The true argument lets inactive objects be found too. First throws when no such script
		// exists, or when no power-up prefab has the given name.
		var template = prefab == "Coin" ? Object.FindObjectsOfType(typeof(BGLooperScript), true).Cast<BGLooperScript>().First().coinprefab
			: prefab == "Enemy Bird" ? Object.FindObjectsOfType(typeof(EnemyScript), true).Cast<EnemyScript>().First().EnemyBirdPrefab
			: Object.FindObjectsOfType(typeof(BGLooperScript), true).Cast<BGLooperScript>().First().powerupprefab.First(r => r.name == prefab);
		return Object.Instantiate(template, at, Quaternion.identity);
	}

	[Fact]
	public void MenuShowsBestScoreAndBobsTheBird()
	{
		// Returns true only in the outer call, after the test has already run in its own load, so
		// nothing below runs twice.
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"playerid\":\"1\",\"highscore4\":\"42\"}");
		var fly = Host.Find("flyobj").transform;
		game.Do("frames 60");
		// Samples one height per frame for 60 frames, after the 60 frames above. The bird must
		// move more than 0.04 but stay inside the band from 1.16 to 1.24.
		var heights = Enumerable.Range(0, 60).Select(i => { game.Do("frames 1"); return fly.position.y; }).ToList();
		// The 42 comes from highscore4 in the prefs given to the game.
		Assert.Contains("Score: 42", game.Do("show"));
		Assert.True(heights.Max() - heights.Min() > 0.04f && heights.All(y => y > 1.16f && y < 1.24f));
		Assert.True(BirdMove.start);
	}

	[Fact]
	public void WithoutANameTheNamePanelBlocksStarting()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{}");
		// With empty prefs, pressing start opens the name panel, yet the start flag still reads
		// true.
		game.Do("press BirdMove.clickstart", "frames 5");
		Assert.Contains("panels: namepanel", game.Do("show"));
		Assert.True(BirdMove.start);
	}

	[Fact]
	public void StartShowsTheRunHudAndTheWarningsFade()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"highscore4\":\"42\"}");
		game.Do("press BirdMove.clickstart", "frames 20");
		string shown = game.Do("show");
		Assert.Contains("Score: 0", shown);
		Assert.Contains("multiplier: 1x", shown);
		// An empty button list shows as "buttons: " followed directly by a newline. Removing \r
		// lets the check pass with either line ending.
		Assert.Contains("buttons: \n", shown.Replace("\r", ""));
		Assert.Contains("warning1: alpha", shown);
		Assert.All(new[] { "GoldBar", "BulletBar", "fireball" }, n => Assert.True(Host.Find(n).activeSelf));
		Assert.False(Host.Find("TitleText").GetComponent<Text>().enabled);
		game.Do("frames 140");
		// The warning is still listed after 20 frames and gone after 140 more.
		Assert.DoesNotContain("warning1", game.Do("show"));
	}

	[Fact]
	public void FlapStartsGravityAndUses65PercentWhileRising()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		var body = Game.Bird.GetComponent<Rigidbody2D>();
		game.Do("press BirdMove.clickstart", "frames 2", "tap right", "frames 2");
		// After the first flap the gravity scale is 0.425, and the forward speed is still its
		// starting 1.
		Assert.Equal(0.425f, body.gravityScale);
		Assert.Equal(1f, BirdMove.forwardSpeed);
		float first = body.velocity.y;
		game.Do("tap right", "frames 1");
		Assert.True(Game.Bird.transform.rotation.z > 0, "tilts up");
		float rising = body.velocity.y;
		game.Do("frames 1");
		Assert.InRange(first, 2.8f, 3f);
		// One frame after a rising flap, the vertical velocity must change by an amount between
		// 0.65 * 3 - 0.2 = 1.75 and 0.65 * 3 = 1.95.
		Assert.InRange(body.velocity.y - rising, 0.65f * 3 - 0.2f, 0.65f * 3);
	}

	[Fact]
	public void FireShootsWhileEnergyLastsAndSlowModeFiresThree()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2", "tap left", "frames 1");
		Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
		// One shot leaves the energy at about 80, within 0.5.
		Assert.Equal(80f, AmmoScript.currenergy, 0.5f);
		game.Do("frames 1");
		Assert.True(GameObject.FindGameObjectWithTag("Bullet").GetComponent<Rigidbody2D>().velocity.x >= 4f);
		// With gravity off and energy refilled, the bird stays up through the 80 frames of slow
		// mode below.
		Game.Bird.GetComponent<Rigidbody2D>().gravityScale = 0;
		AmmoScript.currenergy = 100;
		BirdMove.Slow = true;
		BirdMove.SlowTime = 5;
		game.Do("frames 80", "tap left", "frames 1");
		// In slow mode a single tap leaves three bullets.
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Bullet").Length);
		game.Do("frames 80");
		// This sets the energy 0.2 below 45% of one shot's cost, so the tap below must fire
		// nothing.
		AmmoScript.currenergy = AmmoScript.enercost * 0.45f - 0.2f;
		game.Do("tap left", "frames 1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
	}

	[Fact]
	public void PassingPipesScoresAndSpeedsUpAndTheLooperRecyclesThem()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		// Flies at most 1200 steps and stops as soon as three pipes have scored.
		for (int i = 0; i < 1200 && BirdMove.score < 3; i++) game.Fly(1);
		Assert.False(BirdMove.dead);
		Assert.Contains("Score: 3", game.Do("show"));
		Assert.Equal(3, BirdMove.numofpipes);
		// Each passed pipe multiplies the forward speed by 1.002, starting from 1. After three
		// pipes that is 1.002^3, about 1.006012.
		Assert.Equal(1.002f * 1.002f * 1.002f, BirdMove.forwardSpeed, 4);
		// A holder beyond x = 9 shows that a passed holder was moved ahead again.
		Assert.Contains(GameObject.FindGameObjectsWithTag("Pipe Holder"), h => h.transform.position.x > 9f);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Coin"));
	}

	[Fact]
	public void TheLooperSetsNewHeightsNarrowsTheGapAndPlacesARuneEveryTenthPipe()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		var holders = GameObject.FindGameObjectsWithTag("Pipe Holder").OrderBy(h => h.transform.position.x).ToArray();
		var looper = Host.Find("Looper").transform.position;
		// At pipe count 200 the test expects the narrowed gap, 2.55 - 0.46 = 2.09, between bottom
		// and top.
		BirdMove.numofpipes = 200;
		// Placing the first holder 0.3 to the right of the looper triggers the recycle on the next
		// frame.
		holders[0].transform.position = looper + Vector3.right * 0.3f;
		game.Do("frames 1");
		float bottom = holders[0].transform.Cast<Transform>().First(t => t.name == "bottom").position.y;
		float top = holders[0].transform.Cast<Transform>().First(t => t.name == "top").position.y;
		Assert.InRange(bottom, -0.4f, 0.6f);
		// The top is the bottom plus 2.09, kept between 1.75 and 2.85. For example, a bottom of
		// 0.5 gives 2.59, and a bottom of -0.4 gives 1.69, which is raised to 1.75.
		Assert.Equal(System.Math.Clamp(bottom + 2.55f - 0.46f, 1.75f, 2.85f), top, 4);
		// A recycled holder lands 8.1 to the right of the looper.
		Assert.Equal(looper.x + 8.1f, holders[0].transform.position.x, 3);
		var coins = GameObject.FindGameObjectsWithTag("Coin").OrderBy(c => c.transform.position.x).ToArray();
		// One recycle spawns two coins. The first sits in the middle of the new gap.
		Assert.Equal(2, coins.Length);
		Assert.Equal((bottom + top) / 2, coins[0].transform.position.y, 4);

		// The second recycle, at pipe count 7, is expected to place a rune 0.975 to the right of
		// that holder.
		BirdMove.numofpipes = 7;
		holders[1].transform.position = looper + Vector3.right * 0.3f;
		game.Do("frames 1");
		float next = holders[1].transform.Cast<Transform>().First(t => t.name == "bottom").position.y;
		var rune = GameObject.FindGameObjectWithTag("Rune");
		Assert.Equal(holders[1].transform.position.x + 0.975f, rune.transform.position.x, 3);
		// The second pickup of the first recycle aims between its gap and the pre-rolled next one.
		Assert.Equal(((bottom + top) / 2 + (next + System.Math.Min(next + 2.55f - 0.46f, 2.85f)) / 2) / 2, coins[1].transform.position.y, 3);
	}

	[Fact]
	public void CoinsPayTheMultiplierAndTheStreakRaisesIt()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2");
		// Each of these coins is spawned on the bird, so each is collected on the frame after it
		// appears.
		for (int i = 0; i < 11; i++)
		{
			Put("Coin", Game.Bird.transform.position);
			game.Do("frames 1");
		}
		// The asserted values fit ten coins paid at 1x and an eleventh at 2x: 10 + 2 = 12. The
		// streak is back to 0 once the multiplier has risen.
		Assert.Equal(2, CoinsController.multiplier);
		Assert.Equal(0, CoinsController.streak);
		Assert.Equal(12, CoinsController.money);
		Assert.Contains("money: 12", game.Do("show"));
		Assert.Contains("multiplier: 2x", game.Do("show"));
		// The money is also written to prefs.json as a string.
		Assert.Contains("\"money\":\"12\"", System.IO.File.ReadAllText(game.dir + "/prefs.json"));
		CoinsController.multiplier = 3;
		CoinsController.streak = 12;
		Put("Coin", Game.Bird.transform.position);
		game.Do("frames 1");
		// At multiplier 3 with a streak of 12, one more coin only raises the streak to 13.
		Assert.Equal(3, CoinsController.multiplier);
		Assert.Equal(13, CoinsController.streak);
	}

	[Fact]
	public void AMissedCoinClearsTheStreakOrDropsTheMultiplier()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		var ender = Host.Find("Streak Ender").transform.position;
		CoinsController.streak = 5;
		CoinsController.multiplier = 2;
		// A coin placed on the Streak Ender counts as missed.
		Put("Coin", ender);
		game.Do("frames 2");
		Assert.Equal(0, CoinsController.streak);
		Assert.Equal(2, CoinsController.multiplier);
		Put("Coin", ender);
		game.Do("frames 2");
		// A first miss only clears the streak of 5. A second miss, with the streak already 0,
		// drops the multiplier from 2 to 1.
		Assert.Equal(1, CoinsController.multiplier);
	}

	[Fact]
	public void RunesShrinkGhostAndTripleForTheirUpgradedTime()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2");
		Put("GodRune", Game.Bird.transform.position);
		game.Do("frames 20");
		Assert.True(BirdMove.God);
		Assert.True(Game.Bird.transform.localScale.x <= 0.5f);
		Assert.True(Host.Find("ProgressBar").activeSelf);
		// The last box drawn is the progress bar, 200 wide at full time. For example, half the
		// upgraded time left gives a width of 100.
		Assert.Equal(200 * BirdMove.GodTime / Upgrades.GodUpgradeTime, Engine.Boxes.Last().width, 0);
		Put("GhostRune", Game.Bird.transform.position);
		game.Do("frames 2");
		// While the ghost rune is active, every pipe is on layer 13.
		Assert.All(GameObject.FindGameObjectsWithTag("Pipe"), p => Assert.Equal(13, p.layer));
		Assert.True(BirdMove.charsprite.color.a < 1);
		Put("SlowMoRune", Game.Bird.transform.position);
		game.Do("frames 2");
		// After two frames the slow time is 0.02 below its upgraded length.
		Assert.Equal(Upgrades.SlowUpgradeTime - 0.02f, BirdMove.SlowTime, 2);
		// Forcing the ghost time nearly to zero ends it within two frames, which returns the pipes
		// to layer 0 and the bird to white.
		BirdMove.GhostTime = 0.01f;
		game.Do("frames 2");
		Assert.All(GameObject.FindGameObjectsWithTag("Pipe"), p => Assert.Equal(0, p.layer));
		Assert.Equal(Color.white, BirdMove.charsprite.color);
	}

	[Fact]
	public void BulletsKillEnemiesForScoreAndCoins()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2", "tap right", "frames 2");
		BirdMove.numofpipes = 4;
		// With pipe count 4 and this flag set, one frame is enough to spawn an Enemy Bird.
		EnemyScript.make = true;
		game.Do("frames 1");
		var enemy = GameObject.FindGameObjectWithTag("Enemy");
		Assert.Equal("Enemy Bird(Clone)", enemy.name);
		game.Do("frames 2");
		Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x < 0, "flies left");
		enemy.transform.position = Game.Bird.transform.position + Vector3.right * 0.6f;
		game.Do("tap left", "frames 10");
		Assert.True(enemy.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlappyBirdDeath"));
		// One bird kill gives a score of 3, money of 5 and a foe count of 1.
		Assert.Equal((3, 5, 1), (BirdMove.score, CoinsController.money, BirdMove.foekill));
		Assert.Contains("Score: 3", game.Do("show"));

		// Other enemies take two hits.
		Object.Destroy(enemy);
		// One frame lets the Destroy take effect before the next enemy is placed.
		game.Do("frames 1");
		Game.Bird.GetComponent<Rigidbody2D>().gravityScale = 0;
		Game.Bird.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		enemy = Put("Enemy Bird", Game.Bird.transform.position + Vector3.right * 0.6f);
		// Renaming the clone to Crow makes it an enemy other than the bird, so the first shot
		// leaves the kill count at 1.
		enemy.name = "Crow";
		AmmoScript.currenergy = 100;
		game.Do("tap left", "frames 10");
		Assert.Equal(1, BirdMove.foekill);
		// The crow is put back in front of the bird so that the second shot also hits.
		enemy.transform.position = Game.Bird.transform.position + Vector3.right * 0.6f;
		game.Do("tap left", "frames 10");
		Assert.Equal(2, BirdMove.foekill);
	}

	[Fact]
	public void ACrashShowsTheSummaryKeepsTheScoreAndPostsTheGame()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"playerid\":\"1\",\"money\":\"10\",\"totalpipe\":\"4\",\"highscore4\":\"9\"}");
		game.Do("press BirdMove.clickstart", "frames 2");
		BirdMove.score = 7;
		BirdMove.numofpipes = 2;
		CoinsController.money += 6;
		BirdMove.coinsearn = 6;
		// The bird is dead by the end of these 80 frames.
		game.Do("tap left", "frames 80");
		Assert.True(BirdMove.dead);
		string shown = game.Do("show");
		Assert.Contains("GameOverText: Game Over", shown);
		// Each summary line adds the saved total and this run's amount: 10 + 6 = 16 coins and 4 +
		// 2 = 6 pipes.
		Assert.Contains("CoinText: 10 + 6 = 16", shown);
		Assert.Contains("PipeText: 4 + 2 = 6", shown);
		Assert.Contains("panels: NoAdPanel", shown);
		// The table is kept ascending: 7 enters below the saved 9, and the zeros fill the empty
		// slots.
		Assert.Equal(new[] { 0, 0, 0, 7, 9 }, BirdMove.highscore);
		var games = Database.leaderboard;
		game.Do("press GlobalHighscores.OpenHighScore");
		// Waits until the leaderboard reference is replaced, since the fetch finishes off the
		// test's thread.
		game.Until(() => Database.leaderboard != games);
		var post = Database.leaderboard.Single(g => (string)g["type"] == "score");
		// The posted game has the score, the saved name and player id, and game id 0.
		Assert.Equal((7L, "Tester", 1L, 0L), ((long)post["score"], (string)post["playername"], (long)post["userid"], (long)post["gameid"]));
	}

	[Fact]
	public void TheGamesTransactionCountsGameIds()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game(database: "{\"Games\":[{\"type\":\"score\",\"score\":3,\"gameid\":4},{\"type\":\"gameid\",\"gameid\":4}]}");
		// Single requires exactly one Database in the scene.
		var database = (Database)Object.FindObjectsOfType(typeof(Database), true).Single();
		database.AddScore();
		game.Do("frames 1");
		database.AddScore();
		game.Do("frames 1");
		database.TestScore();
		game.Until(() => Database.leaderboard != null);
		var ids = Database.leaderboard.Select(g => ((string)g["type"], (long)g["gameid"])).ToList();
		Assert.Equal(4, ids.Count);
		// The seeded game id 4 leads to scores 4, 5 and 6 after two AddScore calls. The counter
		// record ends at 6, making four records in all.
		Assert.Equal(("gameid", 6L), ids.Last());
		Assert.Equal(new[] { 4L, 5L, 6L }, ids.Where(g => g.Item1 == "score").Select(g => g.Item2).OrderBy(i => i));
	}

	[Fact]
	public void TheHighScoreTableInsertsAscending()
	{
		if (Sandbox.Run(this)) return;
		BirdMove.highscore = new[] { 1, 3, 5, 7, 9 };
		foreach (int score in new[] { 0, 4, 5, 10 })
		{
			BirdMove.score = score;
			BirdMove.UpdateHighScore();
		}
		// Each score replaces the lowest entry and is inserted in ascending order. 0 is too low to
		// enter, 4 gives {3,4,5,7,9}, 5 gives {4,5,5,7,9}, and 10 gives {5,5,7,9,10}.
		Assert.Equal(new[] { 5, 5, 7, 9, 10 }, BirdMove.highscore);
	}

	[Fact]
	public void HomeReloadsTheSceneWithEverythingSaved()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2");
		BirdMove.score = 5;
		BirdMove.numofpipes = 5;
		BirdMove.foekill = 2;
		// After the crash, Home reloads the scene. The statics reset to a fresh start, but prefs
		// keep the run's numbers.
		game.Do("tap left", "frames 80", "press DeathCode.ExitHome", "frames 2");
		Assert.True(BirdMove.start);
		Assert.False(BirdMove.dead);
		string prefs = System.IO.File.ReadAllText(game.dir + "/prefs.json");
		Assert.Contains("\"highscore4\":\"5\"", prefs);
		Assert.Contains("\"totalpipe\":\"5\"", prefs);
		Assert.Contains("\"totalfoe\":\"2\"", prefs);
		Assert.Contains("Score: 5", game.Do("show"));
		Assert.Contains("panels: \n", game.Do("show").Replace("\r", ""));
		// Exactly one Player exists after the reload.
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
	}

	[Fact]
	public void TheCameraFollowsTheBirdAndTheBarsShowTheirFill()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		var cam = Host.Find("Main Camera").transform;
		var sky = GameObject.FindGameObjectsWithTag("Sky").Select(s => s.transform.position.x).ToList();
		CoinsController.streak = 5;
		game.Fly(100);
		// The camera stays 1.2 ahead of the bird in x.
		Assert.Equal(Game.Bird.transform.position.x + 1.2f, cam.position.x, 3);
		Assert.True(GameObject.FindGameObjectsWithTag("Sky").First().transform.position.x > sky[0], game.Do("show") + GameObject.FindGameObjectsWithTag("Sky").First().transform.position.x + " " + sky[0]);
		var bars = Engine.Boxes.ToList();
		// The first three bars are 85 wide, 85 * 5 / 10 = 42.5 wide for a streak of 5, and 120
		// wide. The energy bar is 120 wide at 100 energy.
		Assert.Equal(new[] { 85f, 85 * 5 / 10f, 120f }, bars.Take(3).Select(b => b.width));
		Assert.Equal(120 * AmmoScript.currenergy / 100, bars[3].width, 2);
		Screen.width = 473;
		game.Do("frames 1");
		// Setting the screen width to 473 halves the first bar from 85 to 42.5.
		Assert.Equal(42.5f, Engine.Boxes[0].width, 3);
	}

	[Fact]
	public void ErrorsHideThemselvesAfterThreeSeconds()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		// With the network off, entering a name shows the connection error.
		game.Do("net off", "press BirdMove.EnterName", "frames 1");
		Assert.Contains("ErrorText: Error: No Internet Connection", game.Do("show"));
		game.Do("frames 140");
		Assert.Contains("ErrorText", game.Do("show"));
		// The error is still shown after 140 frames and gone after 20 more.
		game.Do("frames 20");
		Assert.DoesNotContain("ErrorText", game.Do("show"));
	}
}
