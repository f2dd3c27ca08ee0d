using UnityEngine;

public class Store : MonoBehaviour {
	public GameObject panel;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update ()
	{
	}
	public void OpenStore () {
		panel.SetActive (true);
		// Disable the Menu-tagged buttons so they can't be clicked through the store; ExitStore
		// re-enables them.
		var GameButtons = GameObject.FindGameObjectsWithTag("Menu");
		foreach (GameObject button in GameButtons) //Only way to disable menu for other main Menu components
		{
			button.GetComponent<UnityEngine.UI.Button>().enabled = false;
		}
	}
	public void ExitStore () {
		panel.SetActive (false);
		var GameButtons = GameObject.FindGameObjectsWithTag("Menu");
		foreach (GameObject button in GameButtons)
		{
			button.GetComponent<UnityEngine.UI.Button>().enabled = true;
		}
	}
}
