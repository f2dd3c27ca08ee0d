using UnityEngine;

public class GodScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            // As with the ghost pickup, the god timer restarts at its full upgraded length.
            BirdMove.GodTime = Upgrades.GodUpgradeTime;
            BirdMove.God = true;
            Destroy(gameObject);
        }
    }
}
