/*
 * Shows local high scores from BirdMove.highscore and disables Menu-tagged buttons while its panel
 * is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class Highscores : MonoBehaviour {
    public GameObject[] highscores;
    public GameObject panel;
	// Use this for initialization
	void Start () {
    
        
	}
    public void OpenHighScore()
    {
        panel.SetActive(true);
        UpdateHighs();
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
        for (int i =0;i<highscores.Length;i++){

            // Rows are filled in reverse: row i shows highscore[4 - i], so row 0 shows index 4.
            highscores[i].GetComponentInChildren<Text>().text=BirdMove.highscore[4-i].ToString();
        }
    }
}
