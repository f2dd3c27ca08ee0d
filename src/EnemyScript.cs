/*
 * Spawns enemy birds at this object's position with a random height while a run is active. A spawn
 * happens when the static make flag is set on a pipe count that is a multiple of every, or when
 * the timer reaches TimeDiff.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {
    public static bool make = false;
    public GameObject EnemyBirdPrefab;
    private float currTime;
    private float min = 0.3f;
    private float max = 2.05f;
    
    private int every = 4;
    private float TimeDiff = 15f;

	// Use this for initialization
	void Start () {
        make = false;
	}
	
	void FixedUpdate () {
        // every drops to 3 once the count is exactly 50, and this script never raises it again.
        if (BirdMove.numofpipes == 50)
        {
            every = 3;
        }
        // The interval shrinks as pipes pass, with a floor of 1.5 s: 0 pipes gives 10 s, 100 pipes
        // gives 6 s, and 213 or more gives 1.5 s.
        TimeDiff = 10f - BirdMove.numofpipes / 25f;
        if (TimeDiff < 1.5f)
        {
            TimeDiff = 1.5f;
        }
        if (!BirdMove.dead && !BirdMove.start){
            currTime += Time.deltaTime;
            if ((BirdMove.numofpipes % every == 0 && make) || ( currTime>=TimeDiff))
            {
                // No spawn happens at zero pipes, but the timer keeps running, so a spawn can
                // follow right after the first pipe.
                if (BirdMove.numofpipes != 0){
                make = false;
            Vector3 pos = transform.position;
            pos.z = -1;
            pos.y = UnityEngine.Random.Range(min, max);
            Instantiate(EnemyBirdPrefab, pos, Quaternion.Euler(0, 0, 0));
                    if (currTime >= TimeDiff)
                    {
                        currTime=0;
                    }
                }
            }
        }
    }
}
