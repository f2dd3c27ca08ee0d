/*
 * Moves a bullet right along its own facing at speed 4, pushing it back up to speed when it slows,
 * and removes it after 1.5 s or on any collision.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{
    private float bulletspeed = 4f;
    private float time = 1.5f;
    void Start(){
        GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().transform.right*bulletspeed; 
    }

    void FixedUpdate(){
		// Adds force only while speed is below 4, so the bullet recovers speed without
		// accelerating past it.
		if(Mathf.Sqrt(Mathf.Pow(GetComponent<Rigidbody2D>().velocity.x,2)+Mathf.Pow(GetComponent<Rigidbody2D>().velocity.y,2)) < bulletspeed) {
			GetComponent<Rigidbody2D>().AddForce(GetComponent<Rigidbody2D>().transform.right*5f);
		}
        time -= Time.deltaTime;
        if(time < 0f){
            Destroy(this.gameObject);
        }
    }

	void OnCollisionEnter2D(Collision2D collision) {
		Destroy(this.gameObject);
	}
}
