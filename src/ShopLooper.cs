using UnityEngine;

public class ShopLooper : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	}
	void OnTriggerEnter2D(Collider2D collider)
		{
		// In the shop, every collider except Player and Model jumps 7.8 units right, looping it.
		if (BirdMove.charshop && collider.tag != "Player" && collider.tag != "Model")
		{
			Vector3 newPosition = collider.transform.position;
			newPosition.x += 7.8f;
			collider.transform.position = newPosition;
		}
		}


}
