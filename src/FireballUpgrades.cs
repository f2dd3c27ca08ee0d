/*
 * Runs the upgrade shop for fireball capacity, overheat cooldown and energy refresh. Start loads
 * levels and prices from PlayerPrefs into statics and fills the Name and Cost texts of the
 * cooldown and reload panels. Each click handler checks money, charges it through CoinsController,
 * improves one stat, raises its price and rewrites that panel's texts. Money is saved per
 * purchase, but levels and prices are saved only in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class FireballUpgrades : MonoBehaviour {
    private GameObject gameobj;
    private Text[] children;
    public static int fireballs = 5;
    public static int fballCost = 500;
    public static float Cooldown = 2f;
    public static int CoolCost = 200;
    public static float Reload = 5f;
    public static int ReloadCost = 300;
	// Use this for initialization
	void Start () {
        fireballs = PlayerPrefs.GetInt("fireballs", 5);
        fballCost =  PlayerPrefs.GetInt("fballCost", 500);
        Cooldown = PlayerPrefs.GetFloat("Cooldown", 2);
        CoolCost = PlayerPrefs.GetInt("CoolCost", 250);
        Reload = PlayerPrefs.GetFloat("Reload", 5);
        ReloadCost = PlayerPrefs.GetInt("ReloadCost", 300);
        // Panels are found by object name, and only their child Texts named "Name" and "Cost" are
        // rewritten.
        gameobj = GameObject.Find("CooldownUpgrade");
        if (gameobj != null){
        children = gameobj.GetComponentsInChildren<Text>();
        }
        foreach (Text child in children)
        {
            if (child.name == "Name")
            {
                child.text = "Overheat Cooldown \n(" + Cooldown.ToString("F2") + " s)";
            }
            if (child.name == "Cost")
            {
                child.text = CoolCost.ToString();
            }
        }
        gameobj = GameObject.Find("ReloadUpgrade");
        children = gameobj.GetComponentsInChildren<Text>();
        foreach (Text child in children)
        {
            if (child.name == "Name")
            {
                child.text = "Energy Refresh Speed\n(" + Reload.ToString("F2")+" %)";
            }
            if (child.name == "Cost")
            {
                child.text = ReloadCost.ToString();
            }
        }
    }
	
	// Update is called once per frame
	void Update () {

	}

    void OnDestroy()
    {
        PlayerPrefs.SetInt("fireballs",fireballs);
        PlayerPrefs.SetFloat("Cooldown", Cooldown);
        PlayerPrefs.SetFloat("Reload", Reload);
        PlayerPrefs.SetInt("fballCost", fballCost);
        PlayerPrefs.SetInt("CoolCost", CoolCost);
        PlayerPrefs.SetInt("ReloadCost", ReloadCost);
    }

    /// <summary>
    /// Capacity gains one per purchase with no limit, and each purchase makes the next 500 dearer:
    /// 500, then 1000, then 1500.
    /// </summary>
    public void fballClick()
    {
        if (CoinsController.money >= fballCost)
        {
            CoinsController.money-= fballCost;
            CoinsController.UpdateMoney();
            fireballs++;
            fballCost += 500;
            gameobj = GameObject.Find("FireCapacityUpgrade");
            children = gameobj.GetComponentsInChildren<Text>();
            foreach (Text child in children)
            {
                if (child.name == "Name")
                {
                    child.text = "Capacity \n(" + fireballs.ToString() + ")";
                }
                if (child.name == "Cost")
                {
                    child.text = fballCost.ToString();
                }
            }
        }
    }
    public void CdownClick()
    {
        // Purchases are allowed while Cooldown is above 1 s; each one scales it by 0.95 and adds
        // 125 to the price. From 2 s it goes 1.90, then 1.805, and the 14th purchase takes it
        // below 1, after which this handler does nothing.
        if (CoinsController.money >= CoolCost && Cooldown>1)
        {
            CoinsController.money -= CoolCost;
            CoinsController.UpdateMoney();
            Cooldown *= 0.95f;
            CoolCost += 125;
            gameobj = GameObject.Find("CooldownUpgrade");
            children = gameobj.GetComponentsInChildren<Text>();
            foreach (Text child in children)
            {
                if (child.name == "Name")
                {
                    child.text = "Overheat Cooldown \n(" + Cooldown.ToString("F2") + " s)";
                }
                if (child.name == "Cost")
                {
                    child.text = CoolCost.ToString();
                }
            }
        }
    }
    public void ReloadClick()
    {
        // Purchases are allowed while Reload is below 10; each one scales it by 1.05 and adds 225
        // to the price. From 5, the 15th purchase takes it to about 10.39.
        if (CoinsController.money >= ReloadCost && Reload<10)
        {
            CoinsController.money -= ReloadCost;
            CoinsController.UpdateMoney();
            Reload*=1.05f;
            ReloadCost += 225;
            gameobj = GameObject.Find("ReloadUpgrade");
            children = gameobj.GetComponentsInChildren<Text>();
            foreach (Text child in children)
            {
                if (child.name == "Name")
                {
                    child.text = "Energy Refresh Speed\n(" + Reload.ToString("F2") + " %)";
                }
                if (child.name == "Cost")
                {
                    child.text = ReloadCost.ToString();
                }
            }
        }
    }
}
