/*
 * Acts as a trigger that recycles scrolling objects: whatever enters it is pushed 7.8 units
 * forward, with small per-tag offsets, and pipe holders also get a fresh gap height plus a coin or
 * power-up. Start randomizes the gaps of the pipe holders already in the scene. The field next
 * carries the following pipe's bottom height from one recycle to the next, so the second pickup
 * can sit between this gap and the next one. The gap narrows as BirdMove.numofpipes grows.
 */
using UnityEngine;

public class BGLooperScript : MonoBehaviour
{
	float pipeMax = 0.6f;
	float pipeMin = -0.4f;
	float pipeDiff = 2.55f;

	float hard;

	public GameObject coinprefab;

	public GameObject [] powerupprefab;

	/// <summary>
	/// 100 marks "no upcoming height chosen yet", since Random.Range(pipeMin, pipeMax) never
	/// returns it.
	/// </summary>
	float next = 100f;

	void Start(){
		var objects = GameObject.FindGameObjectsWithTag("Pipe Holder");
		foreach(var o in objects){
			Vector3 lowest = Vector3.zero;
			foreach(Transform t in o.transform){
				if(t.name == "bottom"){
					lowest = t.transform.position;
					// Top is placed from lowest, so this assumes the child named "bottom" is
					// iterated before "top".
					lowest.y = Random.Range(pipeMin,pipeMax);
					t.transform.position = lowest;
				}else if(t.name == "top"){
					Vector3 temp = t.transform.position;
					temp.y = lowest.y + pipeDiff;
					// The top pipe is clamped to y 1.75 to 2.85, so a high bottom can leave a
					// narrower gap than pipeDiff.
					if(temp.y > 2.85f){
						temp.y = 2.85f;
					}else if(temp.y < 1.75f){
						temp.y = 1.75f;
					}
					t.transform.position = temp;
				}
			}
		}
	}

	void FixedUpdate(){
		if(BirdMove.charshop){
			gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter2D(Collider2D collider){
		Vector3 pos = collider.transform.position;
		pos.x+= 7.8f;
		if(collider.tag == "Sky"){
			pos.x -= 0.16f;
		}
		if(collider.tag == "Ground"){
			pos.x += 0.867f;
		}
		if(collider.tag == "Coin" || collider.tag == "Rune") {
			Destroy(collider.gameObject);
		}
		if(collider.tag == "Enemy"){
			Destroy(collider.gameObject);
			return;
		}
		if(collider.tag == "Pipe Holder"){
			Vector3 lowest = Vector3.zero;
			Vector3 highest = Vector3.zero;
			foreach(Transform t in collider.gameObject.transform){
				if(t.name == "bottom"){
					lowest = t.transform.position;
					// Only the first recycle draws here; after that the height drawn on the
					// previous recycle is used.
					if(next == 100f){
						next = Random.Range(pipeMin,pipeMax);
					}
					lowest.y = next;
					t.transform.position = lowest;
				}else if(t.name == "top"){
					highest = t.transform.position;
					// The gap shrinks by 0.0025 per pipe passed, capped at 0.46 from 184 pipes on.
					// Example: bottom 0.2 at 40 pipes gives hard 0.1 and top 0.2 + 2.55 - 0.1 =
					// 2.65.
					hard = 0.0025f * BirdMove.numofpipes;
					if(hard > 0.46f){
						hard = 0.46f;
					}
					highest.y = lowest.y + pipeDiff - hard;
					if(highest.y > 2.85f){
						highest.y = 2.85f;
					}else if(highest.y < 1.75f){
						highest.y = 1.75f;
					}
					t.transform.position = highest;
				}
			}
			next = Random.Range(pipeMin,pipeMax);
			Vector3 temppos = lowest;
			temppos.x += 7.8f;
			// The first coin sits mid-gap, e.g. (0.2 + 2.65) / 2 = 1.425.
			temppos.y = (lowest.y + highest.y)/2;
			Instantiate(coinprefab,temppos,Quaternion.Euler(0f,0f,0f));

			
			temppos.x += 0.975f;
			float nextsafe = next + pipeDiff - hard;
			if(nextsafe > 2.85f){
				nextsafe = 2.85f;
			}
			// Averages the first coin's height with the midpoint of the next gap, so the second
			// pickup lies between the two openings.
			temppos.y = (temppos.y + (nextsafe + next)/2)/2;
			

			// Fires when numofpipes is 7, 17, 27 and so on; Random.Range with ints excludes 3, so
			// only the first three power-up prefabs are picked.
			if((BirdMove.numofpipes + 3) % 10 == 0){


				int rand = Random.Range(0,3);
				Instantiate(powerupprefab[rand],temppos,Quaternion.Euler(0f,0f,0f));
			}else{
				Instantiate(coinprefab,temppos,Quaternion.Euler(0f,0f,0f));
			}
		}
		// Enemies return earlier, so this moves only the non-enemy colliders, and never another
		// looper.
		if(collider.tag != "Looper"){
			collider.transform.position = pos;
		}
	}
}
