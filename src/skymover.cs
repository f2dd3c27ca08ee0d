/*
 * Scrolls this object horizontally at nine tenths of the Player rigidbody's x velocity, so it
 * drifts slower than the player.
 */
using UnityEngine;

public class skymover : MonoBehaviour {
	
	Rigidbody2D player;

	// Use this for initialization
	void Start () {
		GameObject go = GameObject.FindGameObjectWithTag ("Player");
		if (go == null) {
			Debug.LogError ("Couldn't find game object with tag 'player'!");
			return;
		}
		player = go.GetComponent<Rigidbody2D> ();
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		Vector3 newPosition = transform.position;
			float velocity = player.velocity.x;
			// For example, a velocity of 10 over a 0.02 s step moves it 0.18 units.
			newPosition.x += velocity * 0.9f * Time.deltaTime;
			transform.position = newPosition;
		}
}
