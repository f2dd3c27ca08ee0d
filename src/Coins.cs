/*
 * Handles a coin's trigger. When the player collects it, the shared streak and multiplier in
 * CoinsController rise and the coin pays out. Touching a "Streak Ender" resets the streak and may
 * lower the multiplier.
 */
using UnityEngine;

public class Coins : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            CoinsController.streak++;
            // The multiplier rises when streak reaches multiplier + 10 while below multmax. With
            // multiplier 1, the 11th coin raises it to 2 and that coin already pays 2.
            if (CoinsController.streak == (CoinsController.multiplier + 10))
            {
                if (CoinsController.multiplier < CoinsController.multmax)
                {
                    CoinsController.multiplier++;
                    CoinsController.streak = 0;
                }
            }
            CoinsController.money += CoinsController.multiplier;
            CoinsController.UpdateMoney();
            BirdMove.coinsearn += CoinsController.multiplier;
            Destroy(gameObject);
        }
        else if (collider.tag == "Streak Ender")
        {
            // The multiplier drops only if no coin was collected since the last reset, and never
            // below 1.
            if (CoinsController.multiplier > 1)
            {
                if (CoinsController.streak == 0)
                {
                    CoinsController.multiplier--;
                }
            }
            CoinsController.streak = 0;
        }
    }
}
