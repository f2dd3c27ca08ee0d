using UnityEngine;

public class ToggleScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Restore the toggle from the stored flag before Update starts copying it back.
		if (BirdMove.ChangeCont) //If Control is changed, set to true
		{
			gameObject.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		}
	}

	// Update is called once per frame
	void Update () {
		// The toggle is read every frame and overwrites ChangeCont.
		if (gameObject.GetComponent<UnityEngine.UI.Toggle>().isOn) //If true, change control through toggle switch
		{
			BirdMove.ChangeCont = true;
			print ("Cont is now on!!");
		} else {
			BirdMove.ChangeCont = false;
			print ("Cont is now off!!");
		}
	}
}
