using UnityEngine;

public class GhostScript : MonoBehaviour {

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
            // Picking this up restarts the ghost timer at its full upgraded length rather than
            // adding to the time left.
            BirdMove.GhostTime = Upgrades.GhostUpgradeTime;
            BirdMove.Ghost = true;
            Destroy(gameObject);
        }
    }
}
