/*
 * Drives AmmoScript through Game's commands. Run starts a flight, then each test sets
 * FireballUpgrades statics or AmmoScript.currenergy directly and counts Bullet-tagged objects or
 * reads the energy after fixed numbers of frames.
 */
using UnityEngine;
using Xunit;

/// <summary>AmmoScript's rules, through taps on the fire half and the engine's frames.</summary>
public class AmmoTests
{
	static Game Run()
	{
		var game = new Game();
		game.Do("press BirdMove.clickstart", "frames 2", "tap right", "frames 2");
		// Zero gravity and velocity hold the bird in place so it survives the long waits. With
		// default controls, tap right flaps and tap left fires.
		Game.Bird.GetComponent<Rigidbody2D>().gravityScale = 0;
		Game.Bird.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		return game;
	}

	[Fact]
	public void AFullBarHoldsTheCapacityInShotsThenOverheatsForTheCooldown()
	{
		if (Sandbox.Run(this)) return;
		var game = Run();
		FireballUpgrades.fireballs = 4;
		FireballUpgrades.Cooldown = 1.5f;
		game.Do("tap left", "tap left", "tap left", "tap left", "tap left", "frames 1");
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("Bullet").Length);
		Assert.Equal(0f, AmmoScript.currenergy);
		game.Do("frames 74");
		Assert.Equal(0f, AmmoScript.currenergy);
		game.Do("tap left", "frames 1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
		game.Do("frames 51");
		Assert.Equal(5f, AmmoScript.currenergy, 1);
	}

	[Fact]
	public void EnergyRefreshesReloadPercentASecondUpToFull()
	{
		if (Sandbox.Run(this)) return;
		var game = Run();
		FireballUpgrades.Reload = 10;
		AmmoScript.currenergy = 50;
		// Fifty frames count as one second here: refreshing 10 percent a second lifts 50 to 60.
		game.Do("frames 50");
		Assert.Equal(60f, AmmoScript.currenergy, 1);
		AmmoScript.currenergy = 99;
		game.Do("frames 50");
		Assert.Equal(100f, AmmoScript.currenergy);
	}
}
