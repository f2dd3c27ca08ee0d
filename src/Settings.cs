using UnityEngine;

public class Settings : MonoBehaviour {

	public GameObject panel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Only shows the panel; nothing in this class hides it again.
	/// </summary>
	public void OpenSetting () {
		panel.SetActive (true);
	}
}
