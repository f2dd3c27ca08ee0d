using UnityEngine;

public class SlowMoScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	}
	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Player")
		{
			// The timer starts at the upgraded length, so Slow upgrades lengthen every pickup.
			BirdMove.SlowTime = Upgrades.SlowUpgradeTime;
			BirdMove.Slow = true; //Slowdown time!
			Destroy(gameObject); //Removes power-up from entering the game
		}
	}
}
