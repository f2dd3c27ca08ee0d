/*
 * Runs the character shop. Start restores which characters are owned and which one is selected
 * from PlayerPrefs. The first frame BirdMove.charshop is set, Update reveals the shop's sprites
 * and texts and labels each entry of models. The button handlers BuyCharacter and SetCharacter
 * then move the "CURRENT" label and the Buy/Set button images between entries. The static owned
 * array and BirdMove.model are the shared state: both are written back to PlayerPrefs only in
 * OnDestroy, while money is saved at the moment of purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharShop : MonoBehaviour {
    public GameObject exit;
    public GameObject[] models;
    /// <summary>
    /// Prices indexed like models and owned; Start sets entry 0 to zero and entry 1 to 1500.
    /// </summary>
    int[] cost = new int[2];
    /// <summary>
    /// Static, and reset in Start so that the one-time reveal in Update runs again after the scene
    /// is reloaded.
    /// </summary>
    public static bool activated = false;
    public static bool[] owned = new bool[2];
	// Use this for initialization
	void Start () {
        activated = false;
        cost[0] = 0;
        cost[1] = 1500;
        owned[0] = true;
        owned[1] = false;
        // Index 0 stays owned unconditionally; the loop starts at 1 and restores the rest from
        // keys "owned1" and so on, where 1 means owned and a missing key counts as not owned.
        for (int i = 1; i < owned.Length; i++)
        {
            if (PlayerPrefs.GetInt("owned" + i,0) == 1)
            {
                owned[i] = true;
            }
            else
            {
                owned[i] = false;
            }
        }
        BirdMove.model = PlayerPrefs.GetInt("model", 0);
    }
	
	// Update is called once per frame
	void Update () {
        if (BirdMove.charshop)
        {
            // The reveal block runs once per shop opening, while the flap trigger below fires
            // every frame the shop is open.
            if (!activated)
            {
                activated = true;
                SpriteRenderer[] renderers;
                renderers = this.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer s in renderers)
                {
                    s.enabled = true;

                }
                Text[] texts;
                texts = this.GetComponentsInChildren<Text>();
                foreach (Text t in texts)
                {
                    t.enabled = true;
                }
                // Each entry gets one state: owned and selected shows "CURRENT"; owned but not
                // selected shows "OWNED" plus its SetButton image; not owned shows its BuyButton
                // image.
                for (int j = 0; j < owned.Length; j++)
                {
                    if (owned[j])
                    {
                        models[j].GetComponentInChildren<Text>().text = "OWNED";
                        if (j == BirdMove.model)
                        {
                            models[j].GetComponentInChildren<Text>().text = "CURRENT";
                        }
                        else
                        {
                            Image[] images;

                            images = models[j].GetComponentsInChildren<Image>();
                            foreach (Image image in images)
                            {
                                if (image.name == "SetButton")
                                {
                                    image.enabled = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        Image[] images;
                        images = models[j].GetComponentsInChildren<Image>();
                        foreach (Image image in images)
                        {
                            if (image.name == "BuyButton")
                            {
                                image.enabled = true;
                            }
                        }
                    }
                }
                exit.GetComponent<Image>().enabled = true;
            }

            foreach(GameObject g in models){
                g.GetComponent<Animator>().SetTrigger("doFlap");
            }
        }
    }
    /// <summary>
    /// Button handler; i indexes cost, models and owned, and nothing happens if money is short.
    /// Example: with money 2000, BuyCharacter(1) leaves 500, saves it at once and selects character
    /// 1.
    /// </summary>
    public void BuyCharacter(int i)
    {
        if (CoinsController.money >= cost[i])
        {
            CoinsController.money -= cost[i];
            CoinsController.UpdateMoney();
            // The old selection is demoted first, while BirdMove.model still points at it, so its
            // SetButton reappears and its label becomes "OWNED".
            Image[] images;

            images = models[BirdMove.model].GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                if (image.name == "SetButton")
                {
                    image.enabled = true;
                }
            }
            models[BirdMove.model].GetComponentInChildren<Text>().text = "OWNED";
            images = models[i].GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                if (image.name == "BuyButton")
                {
                    image.enabled = false;
                }
            }
            models[i].GetComponentInChildren<Text>().text = "CURRENT";
            BirdMove.model = i;
            owned[i] = true;
        }
    }
    /// <summary>
    /// Same demote-then-promote order as BuyCharacter, with no price check: the old selection
    /// regains its SetButton before BirdMove.model moves to i, whose SetButton is then hidden.
    /// </summary>
    public void SetCharacter(int i)
    {
        Image[] images;

        images = models[BirdMove.model].GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.name == "SetButton")
            {
                image.enabled = true;
            }
        }
        models[BirdMove.model].GetComponentInChildren<Text>().text = "OWNED";
        BirdMove.model = i;
        images = models[i].GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.name == "SetButton")
            {
                image.enabled = false;
            }
        }
        models[i].GetComponentInChildren<Text>().text = "CURRENT";
    }
    /// <summary>
    /// Stores each owned flag as 1 or 0 under "owned" plus the index, index 0 included, and stores
    /// the selected model, so that Start can restore them.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < owned.Length; i++)
        {
            int temp;
            if (owned[i])
            {
                temp = 1;
            }
            else
            {
                temp = 0;
            }
            PlayerPrefs.SetInt("owned" + i, temp);
        }
        PlayerPrefs.SetInt("model", BirdMove.model);
    }
    
}
