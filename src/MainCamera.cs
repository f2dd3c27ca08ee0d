/*
 * Keeps the camera at a fixed horizontal distance from the Player-tagged object, measured once in
 * Start, while leaving y and z unchanged.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour {
	Transform player;
	float offsetX;

	// Use this for initialization
	void Start () {
		GameObject go = GameObject.FindGameObjectWithTag ("Player");
		if (go == null) {
			Debug.LogError ("Couldn't find game object with tag 'player'!");
			return;
		}
		player = go.transform;
		offsetX = transform.position.x - player.position.x;
		
	}
	
	// Update is called once per frame
	void Update () {
		if (player == null)
			return;
		// Following pauses while BirdMove.charshop is set.
		if (!BirdMove.charshop){
			Vector3 newPosition = transform.position;
			newPosition.x = player.position.x + offsetX;
			transform.position = newPosition;
		}
	}
}
