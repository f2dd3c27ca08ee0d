/*
 * Shows the online leaderboard in pages of rows, alongside a local high score tab. UpdateHighs
 * sets Database's refresh flag and fills the rows from whatever leaderboard Database last loaded,
 * so a fresh fetch shows up only on a later call. Paging moves the top offset by five. Without a
 * connection, or while data is still missing, it shows an error and brings the local tab to the
 * front.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GlobalHighscores : MonoBehaviour {
    public GameObject[] highscores;
    public GameObject panel;
    public GameObject globalhigh;
    public GameObject localhigh;
    public GameObject ErrorText;
    public static int low = 4;
    public static int top;
    public static bool tabbed;
    
	// Use this for initialization
	void Start () {
        UpdateHighs();
	}
    public void OpenHighScore()
    {
        panel.SetActive(true);
        UpdateHighs();
        // Menu-tagged buttons stay disabled while the panel is open, until CloseHighScore
        // re-enables them.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("Menu");
        foreach (GameObject g in buttons)
        {
            g.GetComponent<Button>().enabled = false;
        }
    }
    public void CloseHighScore()
    {
        panel.SetActive(false);
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("Menu");
        foreach (GameObject g in buttons)
        {
            g.GetComponent<Button>().enabled = true;
        }
    }
    public void UpdateHighs()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Database.refreshleaderboard = true;
            if (Database.leaderboard != null)
            {
                List<Dictionary<string, object>> leaderboard = Database.leaderboard;
                for (int i = 0; i < highscores.Length; i++){
                    // top offsets the page; with top 10, the first row shows rank 11 from index
                    // 10.
                    int index=i+top;
                    // Rows past the loaded entries, as with fewer than 50 scores stored, and the
                    // gameid counter entry that then comes last, are left blank.
                    string text = index < leaderboard.Count && leaderboard[index].ContainsKey("playername") ? "" + (index + 1) + ".    " + leaderboard[index]["playername"] + "       " + leaderboard[index]["score"] : "";
                    highscores[i].GetComponentInChildren<Text>().text = text;
                }
            }
            else
            {
                // "Still Loading" is shown only right after tab() has set tabbed, because tabbed
                // is cleared at the end of every call.
                if (tabbed)
                {
                    Error("Still Loading");
                    tabtolocal();
                }
            }
        }
        else
        {
            Error("No Internet Connection");
            tabtolocal();
        }
        tabbed = false;
        
    }
    public void Left()
    {
        // top moves in steps of five, staying between 0 and 45.
        if (top > 0){
            top -= 5;
        }
        UpdateHighs();
    }
    public void Right()
    {
        if (top < 45)
        {
            top += 5;
        }
        UpdateHighs();
    }
    public void Error(string err)
    {
        ErrorText.SetActive(true);
        BirdMove.errtime = 3.0f;
        ErrorText.GetComponent<Text>().text = "Error: " + err;
    }

    public void tab()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            globalhigh.GetComponent<RectTransform>().SetAsLastSibling();
            tabbed = true;
        }
        else
        {
            Error("No Internet Connection");
        }
    }
    public void tabtolocal()
    {
        localhigh.GetComponent<RectTransform>().SetAsLastSibling();
    }
}
