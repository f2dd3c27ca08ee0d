/*
 * Death screen buttons. Exit records the high score, clears Database.done so the run is uploaded
 * once, and swaps to NoAdPanel. ExitHome reloads the current scene.
 */
using UnityEngine;

public class DeathCode : MonoBehaviour {
    public GameObject panel;
    public GameObject NoAdPanel;
    public GameObject ErrorText;
    

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {

	}
    public void Exit()
    {
        BirdMove.UpdateHighScore();
        Database.done = false;
        panel.SetActive(false);
        NoAdPanel.SetActive(true);
    }
    public void ExitHome()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
}
