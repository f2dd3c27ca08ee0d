using UnityEngine;

public class moneyscript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Redrawn every frame, so any change to money shows without a callback.
		GetComponent<UnityEngine.UI.Text>().text = CoinsController.money.ToString(); 
		//Updates whenever money increases or decreases
	}
}
