/*
 * Drives the menu screens through Game's string commands and checks the results in three places:
 * UI Text found by Host.Find, the text returned by "show", and the static fields of the game
 * scripts. Database contents are seeded through Game's constructor and read back with Users. Every
 * test first calls Sandbox.Run(this) and skips its body when that returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's screens, used through the example's buttons, typed text, toggles and network switch.</summary>
public class MenuTests
{
	static string Text(string name) => Host.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Reads the child Text named by label, such as Name or Cost, under one upgrade's store entry.
	/// </summary>
	static string Label(string upgrade, string label) => Host.Find(upgrade).GetComponentsInChildren<Text>().First(t => t.name == label).text;

	/// <summary>
	/// Builds a Games list of count score records plus a final gameid record holding count - 1.
	/// Score i*37%101 scrambles the order: i=30 gives 1110-1010=100, the highest, so p30 ranks
	/// first.
	/// </summary>
	static string Games(int count) => "{\"Games\":[" + string.Join(",", Enumerable.Range(0, count)
		.Select(i => "{\"type\":\"score\",\"score\":" + (i * 37 % 101) + ",\"playername\":\"p" + i + "\",\"gameid\":" + i + "}")) + ",{\"type\":\"gameid\",\"gameid\":" + (count - 1) + "}]}";

	/// <summary>Holds the first callback posted to it, to be run when the test says.</summary>
	sealed class Held : SynchronizationContext
	{
		public Action run;
		/// <summary>
		/// The ??= keeps only the first posted callback and drops any later ones, so the test
		/// decides when that continuation runs.
		/// </summary>
		public override void Post(SendOrPostCallback d, object state) => run ??= () => d(state);
	}

	static List<object> Users()
	{
		// One engine frame runs before Result is read, on the expectation that the read has
		// finished by then. The cast needs the Users node to be a list.
		var read = FirebaseDatabase.DefaultInstance.GetReference("Users").GetValueAsync();
		Engine.Frame();
		return (List<object>)read.Result.Value;
	}

	[Fact]
	public void LocalHighScoresListTheTopFiveBestFirstWhileTheMenuIsDisabled()
	{
		if (Sandbox.Run(this)) return;
		// Only highscore2 to highscore4 are saved, so after sorting descending the last two rows
		// show 0.
		var game = new Game("{\"name\":\"Tester\",\"highscore2\":\"3\",\"highscore3\":\"8\",\"highscore4\":\"20\"}");
		game.Do("press Highscores.OpenHighScore");
		Assert.Equal(new[] { "20", "8", "3", "0", "0" }, Enumerable.Range(1, 5).Select(i => Text("local" + i)));
		// While the local scores are open, show marks both menu buttons as off. Closing restores
		// them.
		Assert.Contains("buttons: PlayButton(off) StoreButton(off)", game.Do("show"));
		game.Do("press Highscores.CloseHighScore");
		Assert.Contains("buttons: PlayButton StoreButton", game.Do("show"));
		Assert.False(Host.Find("localscores").activeSelf);
	}

	[Fact]
	public void TheGlobalLeaderboardShowsTheTopFiftyBestFirstFiveAPage()
	{
		if (Sandbox.Run(this)) return;
		// Fifty-five games, five more than the leaderboard keeps.
		var game = new Game(database: Games(55));
		game.Do("press GlobalHighscores.OpenHighScore", "frames 2");
		game.Until(() => Database.leaderboard != null);
		var scores = Database.leaderboard.Select(g => (long)g["score"]).ToList();
		Assert.Equal(50, scores.Count);
		// The expected list uses the same formula, sorted descending and cut to 50.
		Assert.Equal(Enumerable.Range(0, 55).Select(i => (long)(i * 37 % 101)).OrderByDescending(s => s).Take(50), scores);
		// Without these presses the local tab stays in front, as the loading test shows.
		game.Do("press GlobalHighscores.tab", "press GlobalHighscores.Left");
		Assert.Contains("globalscores(globaltab in front)", game.Do("show"));
		Assert.Equal("1.    p30       100", Text("global1"));
		// Ten Right presses stop at top 45, so the last page shows ranks 46 to 50. One Left then
		// steps back five rows, to rank 41.
		for (int i = 0; i < 10; i++) game.Do("press GlobalHighscores.Right");
		Assert.Equal(45, GlobalHighscores.top);
		Assert.StartsWith("50.", Text("global5"));
		game.Do("press GlobalHighscores.Left");
		Assert.StartsWith("41.", Text("global1"));
		// The answer is handled off the main thread: the screen never sees the list before it is whole.
		for (int i = 0; i < 20; i++)
		{
			// Resetting to null first lets the busy-wait below see only this round's assignment.
			Database.leaderboard = null;
			var held = new Held();
			SynchronizationContext.SetSynchronizationContext(held);
			Host.Find("Database").GetComponent<Database>().TestScore();
			// Runs the held continuation. The loop then spins until leaderboard is set, and the
			// first value seen must already hold all 50 entries, led by 100. Twenty rounds give a
			// partial list a chance to show up.
			held.run();
			while (Volatile.Read(ref Database.leaderboard) == null) { }
			Assert.Equal((50, 100L), (Database.leaderboard.Count, (long)Database.leaderboard[0]["score"]));
		}
	}

	[Fact]
	public void AShortLeaderboardLeavesTheRowsPastItsEndBlank()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game(database: Games(8));
		game.Do("press GlobalHighscores.OpenHighScore", "frames 2");
		game.Until(() => Database.leaderboard != null);
		game.Do("press GlobalHighscores.tab", "press GlobalHighscores.Left", "press GlobalHighscores.Right");
		// With 8 games, one Right shows ranks 6 to 8. For example, p6 scores 6*37%101=20 and p3
		// scores 10. Rows 4 and 5 stay empty.
		Assert.Equal(new[] { "6.    p6       20", "7.    p3       10", "8.    p0       0", "", "" }, Enumerable.Range(1, 5).Select(i => Text("global" + i)));
		// The rows past the end are left blank without an exception being logged.
		Assert.DoesNotContain("Exception", game.Log);
	}

	[Fact]
	public void TheGlobalTabSaysStillLoadingOrNoInternet()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game(database: Games(50));
		// No frames pass before the tab presses, so the leaderboard has not loaded yet. The error
		// appears and the local tab stays in front.
		game.Do("press GlobalHighscores.OpenHighScore", "press GlobalHighscores.tab", "press GlobalHighscores.Left");
		Assert.Contains("ErrorText: Error: Still Loading", game.Do("show"));
		Assert.Contains("globalscores(localtab in front)", game.Do("show"));
		// Offline, pressing tab gives the no-connection error instead, and the local tab still
		// stays in front.
		game.Do("net off", "press GlobalHighscores.tab");
		Assert.Contains("ErrorText: Error: No Internet Connection", game.Do("show"));
		Assert.Contains("globalscores(localtab in front)", game.Do("show"));
	}

	[Fact]
	public void NameEntryRegistersAFreeNameWithTheNextUserId()
	{
		if (Sandbox.Run(this)) return;
		// Empty prefs hold no name, so the name entry screen is shown.
		var game = new Game("{}");
		game.Do("type NameInput Robin", "press Name.Click", "frames 3");
		Assert.Contains("hiname: Hi, Robin!", game.Do("show"));
		// After registering, the panels list in show is empty.
		Assert.Contains("panels: \n", game.Do("show").Replace("\r", ""));
		Assert.False(BirdMove.naming);
		var users = Users().Cast<Dictionary<string, object>>().ToList();
		// The new user record comes first, followed by the userid record holding the same id.
		Assert.Equal(("Robin", 1L), ((string)users[0]["playername"], (long)users[0]["userid"]));
		Assert.Equal(("userid", 1L), ((string)users[1]["type"], (long)users[1]["userid"]));
		game.Do("press DeathCode.ExitHome", "frames 2");
		// After a reload the greeting carries the saved id in parentheses, and no adduser element
		// is shown.
		Assert.Contains("hiname: (1) Hi, Robin!", game.Do("show"));
		Assert.DoesNotContain("adduser", game.Do("show"));
	}

	[Fact]
	public void NamesAreRefusedWhenTooShortTooLongTakenOrOffline()
	{
		if (Sandbox.Run(this)) return;
		// Seeds one user, Robin, with the userid record at 1.
		var game = new Game("{}", "{\"Users\":[{\"type\":\"user\",\"playername\":\"Robin\",\"userid\":1},{\"type\":\"userid\",\"userid\":1}]}");
		// Three letters are refused as too short, eleven as too long, and Robin because that name
		// is already stored.
		foreach (var (name, error) in new[] { ("abc", "Name is too short"), ("abcdefghijk", "Name is too long"), ("Robin", "Name already exists") })
		{
			game.Do("type NameInput " + name, "press Name.Click", "frames 2");
			Assert.Contains("ErrorText: Error: " + error, game.Do("show"));
		}
		game.Do("net off", "type NameInput Alice", "press Name.Click");
		Assert.Contains("ErrorText: Error: No Internet Connection", game.Do("show"));
		// Offline, the screen stays on name entry and Users still holds only the two seeded
		// records, so nothing was written.
		Assert.True(BirdMove.naming);
		Assert.Equal(2, Users().Count);
	}

	[Fact]
	public void TheFirstNameInAnEmptyUsersListGetsIdZero()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{}", "{}");
		game.Do("type NameInput Alice", "press Name.Click", "frames 3");
		Assert.Contains("hiname: Hi, Alice!", game.Do("show"));
		Assert.False(BirdMove.naming);
		var users = Users().Cast<Dictionary<string, object>>().ToList();
		// With no Users node, the first user and the userid record both get id 0.
		Assert.Equal(("Alice", 0L, 0L), ((string)users[0]["playername"], (long)users[0]["userid"], (long)users[1]["userid"]));
	}

	[Fact]
	public void TheStoreSpendsCoinsOnUpgradesThatAreKeptAfterAReload()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"money\":\"2000\"}");
		game.Do("press Store.OpenStore", "frames 1");
		Assert.Equal("Ant Rune \n(3.50 s)", Label("GodModeUpgrade", "Name"));
		game.Do("press Upgrades.OnClick", "press Upgrades.OnClickGhost", "press Upgrades.OnClickSlow",
			"press FireballUpgrades.fballClick", "press FireballUpgrades.CdownClick", "press FireballUpgrades.ReloadClick");
		// One purchase of each upgrade costs 25+40+55+500+250+300=1170, leaving 830.
		Assert.Equal(2000 - 25 - 40 - 55 - 500 - 250 - 300, CoinsController.money);
		// After one purchase the ghost time reads 3.20 and its next cost is 75. Capacity reads 6,
		// next cost 1000. Refresh speed reads 5.25, which is 5 times 1.05.
		Assert.Equal(("Ghost Rune \n(3.20 s)", "75"), (Label("GhostModeUpgrade", "Name"), Label("GhostModeUpgrade", "Cost")));
		Assert.Equal(("Capacity \n(6)", "1000"), (Label("FireCapacityUpgrade", "Name"), Label("FireCapacityUpgrade", "Cost")));
		Assert.Equal("Energy Refresh Speed\n(5.25 %)", Label("ReloadUpgrade", "Name"));
		// Leaving to home reloads the scene, so the store values below must come from what was
		// saved.
		game.Do("press Store.ExitStore", "press DeathCode.ExitHome", "frames 2", "press Store.OpenStore", "frames 1");
		Assert.Equal(("Triple Attack Rune \n(4.30 s)", "100"), (Label("SlowMoUpgrade", "Name"), Label("SlowMoUpgrade", "Cost")));
		Assert.Equal(("Overheat Cooldown \n(1.90 s)", "375"), (Label("CooldownUpgrade", "Name"), Label("CooldownUpgrade", "Cost")));
		// The god time of 3.75 is the 3.50 shown before one purchase plus 0.25. The 830 coins also
		// reach prefs.json.
		Assert.Equal((3.75f, 6, 830), (Upgrades.GodUpgradeTime, FireballUpgrades.fireballs, CoinsController.money));
		Assert.Contains("\"money\":\"830\"", File.ReadAllText(game.dir + "/prefs.json"));
	}

	[Fact]
	public void UpgradesStopAtTheirCapsAndWhenCoinsAreShort()
	{
		if (Sandbox.Run(this)) return;
		// Seeds each upgrade just below its cap so that one purchase reaches it.
		var game = new Game("{\"name\":\"Tester\",\"money\":\"20000\",\"GodUpgradeTime\":\"9.75\",\"GodCost\":\"775\",\"GhostUpgradeTime\":\"9.8\",\"SlowUpgradeTime\":\"11.9\","
			+ "\"Cooldown\":\"1.02\",\"Reload\":\"9.9\"}");
		game.Do("press Store.OpenStore", "frames 1");
		for (int i = 0; i < 3; i++)
		{
			game.Do("press Upgrades.OnClick", "press Upgrades.OnClickGhost", "press Upgrades.OnClickSlow", "press FireballUpgrades.CdownClick", "press FireballUpgrades.ReloadClick");
		}
		// God goes from 9.75 to its cap of 10 after one purchase, raising its cost from 775 to
		// 805. The later rounds buy nothing more.
		Assert.Equal((10f, 805), (Upgrades.GodUpgradeTime, Upgrades.GodCost));
		Assert.Equal(10f, Upgrades.GhostUpgradeTime, 3);
		Assert.Equal(12.2f, Upgrades.SlowUpgradeTime, 3);
		// Cooldown and Reload each change once, by times 0.95 and times 1.05, and then stop.
		Assert.Equal(1.02f * 0.95f, FireballUpgrades.Cooldown, 4);
		Assert.Equal(9.9f * 1.05f, FireballUpgrades.Reload, 4);
		// Each upgrade was charged exactly once: God at its seeded 775, the rest at their
		// first-level prices.
		Assert.Equal(20000 - 775 - 40 - 55 - 250 - 300, CoinsController.money);
		// One coin short of the 500 capacity price, so the press buys nothing.
		CoinsController.money = 499;
		game.Do("press FireballUpgrades.fballClick");
		Assert.Equal((5, 499), (FireballUpgrades.fireballs, CoinsController.money));
	}

	[Fact]
	public void TheCharacterShopHidesTheMenuAndSetsAnOwnedBird()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"owned1\":\"1\"}");
		var cam = Host.Find("Main Camera").transform.position;
		// Records the camera x and the rightmost ground x before the shop opens.
		var ground = GameObject.FindGameObjectsWithTag("Ground").Select(g => g.transform.position.x).Max();
		game.Do("press BirdMove.OpenCharShop", "frames 200");
		string shown = game.Do("show");
		Assert.Contains("CharShopTitle: Characters", shown);
		Assert.Contains("shopmodel0/label0: CURRENT", shown);
		Assert.Contains("shopmodel1/label1: OWNED", shown);
		// Only the owned model1 gets a SetButton, and the menu buttons list is empty.
		Assert.Contains("images: charshop/exit shopmodel1/SetButton", shown);
		Assert.Contains("buttons: \n", shown.Replace("\r", ""));
		// The player shows no model name while the shop is open.
		Assert.Contains("Player:  at", shown);
		// No pipes spawn and the camera stays put, yet some ground has moved past the old
		// rightmost x.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Pipe Holder"));
		Assert.Equal(cam.x, Host.Find("Main Camera").transform.position.x);
		Assert.Contains(GameObject.FindGameObjectsWithTag("Ground"), g => g.transform.position.x > ground);
		game.Do("frames 1300");
		// After 1300 more frames all ground and sky still lie between -6 and 9, so the tiles stay
		// in range instead of drifting away.
		Assert.All(GameObject.FindGameObjectsWithTag("Ground").Concat(GameObject.FindGameObjectsWithTag("Sky")), g => Assert.InRange(g.transform.position.x, -6f, 9f));
		// Setting model1 marks model0 as OWNED and moves the SetButton to it.
		game.Do("press CharShop.SetCharacter 1");
		Assert.Contains("shopmodel0/label0: OWNED", game.Do("show"));
		Assert.Contains("images: charshop/exit shopmodel0/SetButton\n", game.Do("show").Replace("\r", ""));
		game.Do("press BirdMove.CloseCharShop", "frames 2");
		Assert.Contains("Player: model1 at", game.Do("show"));
		// Closing the shop shows model1 on the player and brings the pipes back.
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Pipe Holder"));
	}

	[Fact]
	public void BuyingTheSecondBirdCostsItsPriceAfterTheShopCloses()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game("{\"name\":\"Tester\",\"money\":\"2000\"}");
		game.Do("press BirdMove.OpenCharShop", "frames 2", "press CharShop.BuyCharacter 1", "press BirdMove.CloseCharShop", "frames 2");
		// Starting from 2000, the purchase leaves 500, so the second bird cost 1500.
		Assert.Contains("money: 500", game.Do("show"));
		Assert.Contains("Player: model1 at", game.Do("show"));
		Assert.Equal((true, 1), (CharShop.owned[1], BirdMove.model));
		// Buying a bird that is already owned leaves the coins unchanged.
		game.Do("press BirdMove.OpenCharShop", "frames 2", "press CharShop.BuyCharacter 1");
		Assert.Equal(500, CoinsController.money);
	}

	[Fact]
	public void TheSettingsToggleSwapsTheFlapAndFireHalvesAfterAReloadToo()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		game.Do("press Settings.OpenSetting", "frames 1", "toggle ControlToggle", "frames 1", "press settings.SetActive false");
		Assert.True(BirdMove.ChangeCont);
		// The swapped controls survive a reload and a new run.
		game.Do("press DeathCode.ExitHome", "frames 2", "press BirdMove.clickstart", "frames 2");
		Assert.True(BirdMove.ChangeCont);
		Assert.Equal(236f, Host.Find("warning1").transform.position.x);
		game.Do("tap left", "frames 2");
		// With swapped controls, tap left flaps (upward speed above 2 after two frames) and fires
		// nothing. Tap right fires one bullet.
		Assert.True(Game.Bird.GetComponent<Rigidbody2D>().velocity.y > 2);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
		game.Do("tap right", "frames 1");
		Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
		game.Do("press Settings.OpenSetting", "frames 1");
		Assert.True(Host.Find("ControlToggle").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void TheRewardedVideoRevivesTheBird()
	{
		if (Sandbox.Run(this)) return;
		var game = new Game();
		// With default controls tap left only fires, so the bird falls and is dead within 80
		// frames.
		game.Do("press BirdMove.clickstart", "frames 2", "tap left", "frames 80");
		Assert.True(BirdMove.dead);
		game.Do("press DeathPanel.SetActive true", "press RewardVideo.ShowRewardVideo", "frames 1");
		Assert.False(BirdMove.dead);
		Assert.False(Host.Find("DeathPanel").activeSelf);
		// The revive puts the bird at height 1.1 with full energy and Ghost on. Time runs at half
		// speed, then back to normal after 80 frames.
		Assert.Equal((1.1f, 100f), (Game.Bird.transform.position.y, AmmoScript.currenergy));
		Assert.True(BirdMove.Ghost);
		Assert.DoesNotContain("GameOverText", game.Do("show"));
		Assert.Equal(0.5f, Time.timeScale, 2);
		game.Do("frames 80");
		Assert.Equal(1f, Time.timeScale, 1);
		// After a reload: an ad closed early, with no reward, revives nobody; a watched one still does.
		game.Do("press DeathCode.ExitHome", "frames 2", "press BirdMove.clickstart", "frames 2", "tap left", "frames 80", "press DeathPanel.SetActive true");
		// An opening followed by a close, with no reward between them, leaves the bird dead.
		RewardVideo.Instance.HandleOnAdOpening(null, EventArgs.Empty);
		RewardVideo.Instance.HandleOnAdClosed(null, EventArgs.Empty);
		game.Do("frames 1");
		Assert.True(BirdMove.dead);
		game.Do("press RewardVideo.ShowRewardVideo", "frames 1");
		Assert.False(BirdMove.dead);
		Assert.False(Host.Find("DeathPanel").activeSelf);
	}

	[Fact]
	public void TheRewardedVideoSaysNoInternetAdIsLoadingOrFailedToLoad()
	{
		if (Sandbox.Run(this)) return;
		// Reachability is set before the game is built, so the first request sees no connection.
		Application.internetReachability = NetworkReachability.NotReachable;
		var game = new Game();
		game.Do("press RewardVideo.ShowRewardVideo");
		Assert.Contains("ErrorText: Error: No Internet Connection", game.Do("show"));
		game.Do("net on", "press RewardVideo.ShowRewardVideo");
		// Back online, the ad is still loading. Going offline during the load turns this into the
		// failed-to-load error after one frame.
		Assert.Contains("ErrorText: Error: Ad is loading", game.Do("show"));
		game.Do("net off", "frames 1");
		Assert.Contains("ErrorText: Error: Failed to load ad", game.Do("show"));
	}
}
