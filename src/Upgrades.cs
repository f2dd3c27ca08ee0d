using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop buttons that trade coins for longer power-up timers; the values are static so other scripts
/// read them.
/// </summary>
public class Upgrades : MonoBehaviour {
	private GameObject gameobj;
	private Text[] children;
	/// <summary>
	/// These defaults must match the fallbacks passed to PlayerPrefs in Start.
	/// </summary>
	public static float GodUpgradeTime = 3.5f; //Set starting timers for God, Slow, Ghost modes
	public static int GodCost = 25; //Variable to set cost for upgrading God mode
	public static float GhostUpgradeTime = 3f;
	public static int GhostCost = 40;
	public static float SlowUpgradeTime = 4f;
	public static int SlowCost = 55;
	// Use this for initialization
	void Start () {
		// Keys must match the ones written in OnDestroy, or saved upgrades are lost.
		GodUpgradeTime = PlayerPrefs.GetFloat ("GodUpgradeTime", 3.5f); //Set upgrades if saved, else set defaults
		GodCost = PlayerPrefs.GetInt ("GodCost", 25);
		GhostUpgradeTime = PlayerPrefs.GetFloat ("GhostUpgradeTime", 3f);
		GhostCost = PlayerPrefs.GetInt ("GhostCost", 40);
		SlowUpgradeTime = PlayerPrefs.GetFloat ("SlowUpgradeTime", 4f);
		SlowCost = PlayerPrefs.GetInt ("SlowCost", 55);
		gameobj = GameObject.Find ("GodModeUpgrade");
		if (gameobj != null){
			children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>();
		}
		// Labels are located by child Text objects named exactly "Name" and "Cost".
		foreach (UnityEngine.UI.Text child in children) //Finds components in children on this object / personal script recycler
		{
			if (child.name == "Name")
			{
				child.text = "Ant Rune \n(" + GodUpgradeTime.ToString("F2") + " s)"; //Update text on upgrade button to new timer
			}
			if (child.name == "Cost")
			{
				child.text = GodCost.ToString(); //Update text on upgrade button to new cost
			}
		}
		gameobj = GameObject.Find ("GhostModeUpgrade");
		children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>(); 
		foreach (UnityEngine.UI.Text child in children)
		{
			if (child.name == "Name")
			{
				child.text = "Ghost Rune \n(" + GhostUpgradeTime.ToString ("F2") + " s)"; //Update text on upgrade button to new timer
			}
			if (child.name == "Cost")
			{
				child.text = GhostCost.ToString(); //Update text on upgrade button to new cost
			}
		}
		gameobj = GameObject.Find ("SlowMoUpgrade");
		children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>();
		foreach (UnityEngine.UI.Text child in children)
		{
			if (child.name == "Name")
			{
				child.text = "Triple Attack Rune \n(" + SlowUpgradeTime.ToString ("F2") + " s)"; //Update text on upgrade button to new timer
			}
			if (child.name == "Cost")
			{
				child.text = SlowCost.ToString(); //Update text on upgrade button to new cost
			}
		}
	}
	// Update is called once per frame
	void Update () {

	}
	public void OnClick () //God Mode -
	{
		if (CoinsController.money >= GodCost) { //You can only buy the upgrade if you have enough coins/$$$
			// Purchases stop once the time reaches 10 s: from 3.5 s in 0.25 steps that is 26 buys,
			// the last reaching 10.0 s.
			if (GodUpgradeTime < 10.0f){
			CoinsController.money = CoinsController.money - GodCost;
			CoinsController.UpdateMoney ();
			GodUpgradeTime = GodUpgradeTime + 0.25f;
			// Cost rises by 30 per buy: 25, 55, 85, so the 26th costs 775.
			GodCost = GodCost + 30;
			gameobj = GameObject.Find ("GodModeUpgrade");
			print ("God Object name: " + gameobj.name);
			children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>();
			foreach (UnityEngine.UI.Text child in children)
			{
				if (child.name == "Name")
				{
						child.text = "Ant Rune \n(" +  GodUpgradeTime.ToString ("F2") + " s)";
				}
				if (child.name == "Cost")
				{
						child.text = GodCost.ToString();
				}
			}
			}
		}
	}
	public void OnClickGhost () //Ghost Mode -
	{
		if (CoinsController.money >= GhostCost) {
			if (GhostUpgradeTime < 10.0f){
			CoinsController.money = CoinsController.money - GhostCost;
			CoinsController.UpdateMoney ();
			// The first buy costs 40 and lifts 3.0 s to 3.2 s; the next costs 75.
			GhostUpgradeTime = GhostUpgradeTime + 0.2f;
			GhostCost = GhostCost + 35;
			gameobj = GameObject.Find ("GhostModeUpgrade");
			print ("Ghost Object name: " + gameobj.name);
			children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>();
			foreach (UnityEngine.UI.Text child in children)
			{
				if (child.name == "Name")
				{
						child.text = "Ghost Rune \n(" + GhostUpgradeTime.ToString ("F2") + " s)";
				}
				if (child.name == "Cost")
				{
						child.text = GhostCost.ToString();
				}
			}
			}
		}
	}
	public void OnClickSlow () //Slow Mode -
	{
		if (CoinsController.money >= SlowCost) {
			// Slow caps at 12 s, not 10 like the other two.
			if (SlowUpgradeTime < 12.0f){
			CoinsController.money = CoinsController.money - SlowCost;
			CoinsController.UpdateMoney ();
			SlowUpgradeTime = SlowUpgradeTime + 0.3f;
			SlowCost = SlowCost + 45;
			gameobj = GameObject.Find ("SlowMoUpgrade");
			print ("Slow Object name: " + gameobj.name);
			children = gameobj.GetComponentsInChildren<UnityEngine.UI.Text>();
			foreach (UnityEngine.UI.Text child in children)
			{
				if (child.name == "Name")
				{
						child.text = "Triple Attack Rune \n(" + SlowUpgradeTime.ToString ("F2") + " s)";
				}
				if (child.name == "Cost")
				{
						child.text = SlowCost.ToString();
				}
			}
			}
		}
	}
	/// <summary>
	/// Persist on destroy so the next scene or session loads the bought values in Start.
	/// </summary>
	void OnDestroy ()
	{
		PlayerPrefs.SetFloat ("GodUpgradeTime", GodUpgradeTime); //Set variables to save when scene is changes
		PlayerPrefs.SetFloat ("GhostUpgradeTime", GhostUpgradeTime);
		PlayerPrefs.SetFloat ("SlowUpgradeTime", SlowUpgradeTime);
		PlayerPrefs.SetInt ("GodCost", GodCost);
		PlayerPrefs.SetInt ("GhostCost", GhostCost);
		PlayerPrefs.SetInt ("SlowCost", SlowCost);
	}
}
