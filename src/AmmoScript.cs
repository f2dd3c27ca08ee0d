using UnityEngine;

/// <summary>
/// Fireball energy on the run's HUD. A full bar holds FireballUpgrades.fireballs shots; emptying it
/// overheats the bar, which then refreshes nothing for FireballUpgrades.Cooldown seconds.
/// </summary>
public class AmmoScript : MonoBehaviour {
	public static float maxenergy = 100;
	public static float currenergy = 100;
	static float overheat = 0;

	// One shot's cost.
	public static float enercost {
		get { return maxenergy / FireballUpgrades.fireballs; }
	}

	// Update is called once per frame
	void Update () {
		if (overheat > 0) {
			overheat -= Time.deltaTime;
		} else if (currenergy < maxenergy) {
			// Refreshes FireballUpgrades.Reload percent of a full bar a second.
			currenergy += maxenergy * FireballUpgrades.Reload / 100f * Time.deltaTime;
			if (currenergy > maxenergy) {
				currenergy = maxenergy;
			}
		}
	}

	public static void Shot () {
		currenergy -= enercost;
		if (currenergy <= 0) {
			currenergy = 0;
			overheat = FireballUpgrades.Cooldown;
		}
	}
}
