/*
 * Holds the coin balance, streak and multiplier as statics shared by all scripts; Start loads
 * money and UpdateMoney persists it.
 */
using UnityEngine;

public class CoinsController : MonoBehaviour {
    public static int multiplier = 1;
    public static int multmax = 3;
    public static int money;
    public static int streak;
	// Use this for initialization
	void Start () {
        money = PlayerPrefs.GetInt("money",0);
	}

    public static void UpdateMoney()
    {
        PlayerPrefs.SetInt("money", money);
    }
}
