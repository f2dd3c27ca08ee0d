/*
 * Drives one enemy bird. Until its death animation plays, FixedUpdate keeps it flapping and
 * drifting left. Collisions with bullets, the player, the ground or other enemies knock it around
 * and use up its health. On its first death it slows its fall. If the player is still alive at
 * that point, it credits score, kills and coins through BirdMove and CoinsController.
 */
using UnityEngine;

public class EnemyCollide : MonoBehaviour {
    private bool dead;
    public GameObject floatingtext;
    private int health = 2;
	// Use this for initialization
	void Start () {
        // Objects whose name contains "Enemy Bird" die from one hit; others need two.
        if (name.Contains("Enemy Bird"))
        {
            health = 1;
        }
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
    }
	
	void FixedUpdate () {
        if (!GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlappyBirdDeath")){
            // Leftward force is applied only while moving slower than half of
            // BirdMove.forwardSpeed to the left, which caps the drift speed.
            if (GetComponent<Rigidbody2D>().velocity.x >-0.5f* BirdMove.forwardSpeed)
            {
                GetComponent<Rigidbody2D>().AddForce(Vector2.left*BirdMove.forwardSpeed * 0.25f * 10);
            }

            GetComponent<Rigidbody2D>().AddForce(Vector2.up * 9.81f *0.4f * 3);
            GetComponentInChildren<Animator>().SetTrigger("doFlap");
        }
    }
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Bullet" || collision.collider.tag == "Player" || collision.collider.tag == "Ground" || collision.collider.tag == "Enemy")
        {
            GetComponent<Rigidbody2D>().AddForce(Vector2.down * 9.81f * 0.4f * GetComponent<Rigidbody2D>().mass * 10);
            if (collision.collider.tag != "Ground")
            {
                if (!GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlappyBirdDeath"))
                {
                    GetComponent<Rigidbody2D>().AddForce(Vector2.right * 9.81f * 0.4f * GetComponent<Rigidbody2D>().mass * 10);
                }
            }
            // Each qualifying hit costs one health; contact with the player or the ground is fatal
            // at once.
            health -= 1;
            if (collision.collider.tag == "Player" || collision.collider.tag == "Ground")
            {
                health = 0;
            }
            else if (collision.collider.tag == "Ground")
            {
                if (collision.collider.GetComponent<Rigidbody2D>().velocity.x > 0)
                {
                    GetComponent<Rigidbody2D>().AddForce(Vector2.left * GetComponent<Rigidbody2D>().mass * 7.5f);
                }
            }
            // dead makes the reward happen once, even if the body keeps colliding as it falls.
            // Example: a two-health enemy hit by two bullets goes 2, 1, 0 and pays 3 score and 5
            // coins.
            if (health <= 0 && !dead)
            {
                dead = true;
                GetComponent<Rigidbody2D>().gravityScale = 0.2f;
                if (collision.collider.tag != "Ground")
                {
                    GetComponent<Rigidbody2D>().AddForce(Vector2.right * 50);
                }
                GetComponentInChildren<Animator>().Play("FlappyBirdDeath");
                if (!BirdMove.dead)
                {
                    BirdMove.score += 3;
                    BirdMove.foekill += 1;
                    CoinsController.money += 5;
                    BirdMove.coinsearn += 5;
                    CoinsController.UpdateMoney();
                    BirdMove.UpdateScore();
                }
            }

        }
    }
}
