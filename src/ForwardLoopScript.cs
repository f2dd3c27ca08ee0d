/*
 * While the character shop is open, shifts any trigger-entering object not tagged Player or Model
 * 7.8 units to the left.
 */
using UnityEngine;

public class ForwardLoopScript : MonoBehaviour {
    private float lastpos;
    private float pos;
   

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
        
	}
    void OnTriggerEnter2D(Collider2D collider)
    {

        if (BirdMove.charshop)
        {

            if ((collider.tag != "Player") && (collider.tag !="Model"))
            {

                Vector3 pos = collider.transform.position;
                pos.x -= (7.8f);

                collider.transform.position = pos;
            }
        }
    }
}
