/*
 * Runs the player and most of the game's shared state, held in static fields that other scripts
 * read and set. Start loads saved values from PlayerPrefs and freezes the bird with zero gravity
 * and speed; OnDestroy writes them back. Update reads touch, keyboard and mouse input and drives
 * the warning flash and the death and results panels. FixedUpdate scrolls the menu scene until
 * clickstart sets clicktofly, runs the God, Ghost and Slow timers, scores each pipe passed and
 * applies forward, flap and tilt. The first flap or shot restores gravity 0.425 and speed 1,
 * starting the flight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase;

public class BirdMove : MonoBehaviour {

	public bool clicktofly;
	float flapSpeed = 150f;
	public static float forwardSpeed = 1f;

	public static int[] highscore = new int[5];
	public static string name = "";

	bool didFlap;

	public static int score = 0;

	public static bool naming = false;

	public static int playerid = 0;

	public static bool start = true;
	public GameObject namepanel;
	public GameObject hiname;
	public GameObject addnameobj;

	GameObject scoreobj;

	Vector3 scorepos;

	public static bool God = false;
	public static float GodTime = 0;

	public static bool Ghost = false;
	public static float GhostTime = 0;
	public static float ghostopacity = 0.9f;
	public static float ghostdiff;

	public static bool Slow = false;
	public static float SlowTime = 0;

	public static bool ChangeCont = false;
	public static int ContBool = 0;

	Collider2D pipe;

	Vector3 menuscorepos;
	public GameObject BulletPrefab;
	public GameObject BulletBar;
	public GameObject fireball;
	public GameObject warning1;
	public GameObject warning2;
	float warningtimer;
	
	public GameObject ProgressBar;
	public GameObject GoldBar;

	public GameObject maincam;

	Animator[] animators;

	public static GameObject PlayerObject;

	public static Vector3 godsize;

	public GameObject [] sprites;
	public static SpriteRenderer charsprite;

	/// <summary>
	/// While true, the scrolling looper disables itself; set by OpenCharShop and cleared on Start
	/// and on a new run.
	/// </summary>
	public static bool charshop = false;
	Vector3 campos;
	public GameObject DeathPanel;
	public GameObject NoAdPanel;
	public GameObject multiplierObj;
	public GameObject cointext;
	public GameObject enemytext;
	public GameObject pipetext;
	public GameObject ErrorText;
	public static bool moved = false;

	public static int model = 0;

	float opacity = 0.9f;
	private float diff = -0.035f;

	public static bool resu = false;
	public static bool dead = false;
	/// <summary>
	/// Resurrection is allowed only while this is false; Start and Resurrect both set it to true.
	/// </summary>
	public static bool usedresu = true;

	public static float errtime = 0f;

	public static int foekill = 0;
	public static int totalfoe = 0;

	public static int coinsearn = 0;

	/// <summary>
	/// Pipes passed in this run; BGLooperScript scales pipe-gap difficulty from it, and it is added
	/// to totalpipe on the results panel.
	/// </summary>
	public static int numofpipes = 0;
	public static int totalpipe = 0;

	public static float flyheight;
	public static float currheight;

	public float flydiff = 0.003f;

	public static Vector2 deltapos = Vector2.zero;

	public GameObject flyobj;


	void Start () {
		print("TOTAL PIPES: " + totalpipe + "TOTAL ENEMIES: " + totalfoe);
		usedresu = true;
		GhostTime = 0f;
		GodTime = 0f;
		SlowTime = 0f;
		flyheight = flyobj.transform.position.y;
		currheight = flyobj.transform.position.y - 0.06f;

 		totalfoe = PlayerPrefs.GetInt("totalfoe",0);
		totalpipe = PlayerPrefs.GetInt("totalpipe",0);
        name = PlayerPrefs.GetString("name",string.Empty);
        playerid = PlayerPrefs.GetInt("playerid",-1);
		model = PlayerPrefs.GetInt("model",0);

		// With no stored name and network access, the naming panel opens, and the naming flag
		// makes clickstart ignore presses.
		if(name == string.Empty){
			if(Application.internetReachability != NetworkReachability.NotReachable){
				naming = true;
        		namepanel.SetActive(true);
			}
		}else{
			addnameobj.SetActive(false);
			hiname.GetComponent<Text>().text = "(" + playerid + ") Hi, " + name + "!";
		}

		for(int i=0;i<sprites.Length;i++){
			sprites[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		// Only the sprite chosen by the saved model index stays visible, and later ghost tinting
		// acts on that one.
		sprites[model].GetComponent<SpriteRenderer>().enabled = true;

		charsprite = sprites[model].GetComponent<SpriteRenderer>();

		charshop = false;
		ContBool = PlayerPrefs.GetInt("ContBool",0);
		if(ContBool == 1){
			ChangeCont = true;
		}
		PlayerObject = this.gameObject;
		godsize = transform.localScale * 1.5f;
		menuscorepos.x = 1.8f;
		menuscorepos.y = 1.15f;
		menuscorepos.z = -2f;
		scoreobj = GameObject.FindGameObjectWithTag("Score");
		scorepos = scoreobj.transform.position;
		
		GetComponent<Rigidbody2D>().gravityScale = 0;
		forwardSpeed = 0;
		dead = false;
		start = true;
		CoinsController.streak = 0;
		CoinsController.multiplier = 1;
		multiplierObj.SetActive(false);
		for(int i = 0;i<highscore.Length;i++){
			highscore[i] = PlayerPrefs.GetInt("highscore" + i,0);
		}
		// The high-score table is kept ascending, so index 4 is the best score shown on the menu.
		SetScore(highscore[4]);
		animators = GetComponentsInChildren<Animator>();
	}
	
	void OnDestroy() {
        for(int i=0;i<highscore.Length;i++){
			PlayerPrefs.SetInt("highscore" + i, highscore[i]);
		}

		if(ChangeCont){
			PlayerPrefs.SetInt("ContBool",1);
		}else{
			PlayerPrefs.SetInt("ContBool",0);
		}

		PlayerPrefs.SetInt("model",model);

		PlayerPrefs.SetInt("playerid",playerid);
        PlayerPrefs.SetString("name",name);

		PlayerPrefs.SetInt("totalfoe",totalfoe);
		PlayerPrefs.SetInt("totalpipe",totalpipe);
    }
	
	void Update () {
		// Bobs the flying object between flyheight ±0.03 at 0.0025 per frame, reversing at each
		// bound.
		if(currheight < flyheight - 0.03f){

			flydiff = 0.0025f;
		}else if(currheight > flyheight + 0.03f){
			flydiff = -0.0025f;
		}
		currheight += flydiff;
		Vector3 temp = flyobj.transform.position;
		temp.y = currheight;
		flyobj.transform.position = temp;

		multiplierObj.GetComponent<Text>().text = CoinsController.multiplier + "x";

		// Screen halves swap roles with ChangeCont: by default the right half flaps and the left
		// fires; with ChangeCont the right fires and the left flaps. Firing also launches a bird
		// that is still waiting.
		for(int i = 0;i<Input.touchCount;i++){
			Touch touch = Input.GetTouch(i);

			if(touch.phase == TouchPhase.Began){
				if(touch.position.x >= Screen.width/2 && !start){
					if(!ChangeCont){
						didFlap = !dead;
					}else{
						if(!dead){
							if(forwardSpeed == 0){
								GetComponent<Rigidbody2D>().gravityScale = 0.425f;
								forwardSpeed = 1f;
							}
							FireBullet();
						}
					}
					
				}
				if(touch.position.x < Screen.width/2 && !dead && !start){
					if(!ChangeCont){

						if(forwardSpeed == 0){
							GetComponent<Rigidbody2D>().gravityScale = 0.425f;
							forwardSpeed = 1f;
						}
						FireBullet();
					}else{
						didFlap = true;
					}
					
				}
			}
		}

		if((Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) && (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(1))){
			if(!dead && !start){
				didFlap = true;
			}
		}
		if(Input.GetMouseButtonDown(0) && (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) && !dead && !start){
			FireBullet();
			if(forwardSpeed == 0){
				GetComponent<Rigidbody2D>().gravityScale = 0.425f;
				forwardSpeed = 1f;
			}
		}
		if(warningtimer>0){
			warningtimer -= Time.deltaTime;
			// Opacity bounces between about 0.1 and 0.9 in 0.02 steps; in the last 0.25 s it falls
			// by 0.05 per frame to fade the warnings out.
			if(opacity < 0.1f){
				diff = 0.02f;
			}else if(opacity > 0.9f){
				diff = -0.02f;
			}
			if(warningtimer < 0.25f){
				diff = -0.05f;
			}
			opacity += diff;
			warning1.GetComponent<CanvasGroup>().alpha = opacity;
			warning2.GetComponent<CanvasGroup>().alpha = opacity;
		}else{

			warning1.SetActive(false);
			warning2.SetActive(false);
		}


		if(dead && !resu){
			// DeathPanel is offered only if resurrection is unused and no reward has arrived;
			// otherwise the results panel is shown.
			if(!DeathPanel.activeInHierarchy && !usedresu && !NoAdPanel.activeInHierarchy && !RewardVideo.rewarded){
				DeathPanel.SetActive(true);
			}else{
				if(!RewardVideo.rewarded || usedresu){
					// The active NoAdPanel guards this block, so high score and lifetime totals
					// are folded in once per death.
					if(!NoAdPanel.activeInHierarchy){
						UpdateHighScore();
						Database.done = false;
						NoAdPanel.SetActive(true);
						cointext.GetComponent<Text>().text = (CoinsController.money - coinsearn) + " + " + coinsearn + " = " + CoinsController.money;
						enemytext.GetComponent<Text>().text = totalfoe + " + " + foekill + " = " + (totalfoe + foekill);
						totalfoe += foekill;
						pipetext.GetComponent<Text>().text = totalpipe + " + " + numofpipes + " = " + (totalpipe + numofpipes);
						totalpipe += numofpipes;
					}
				}
			}
		}

		// Resurrect sets resu from outside; clearing dead here and firing the resurrect animation
		// completes it on the next frame.
		if(resu){
			dead = false;
			foreach(Animator a in animators){
				a.SetTrigger("resurrect");
			}
			resu = false;
		}

		if(!dead){
			// Recovers an animator left in the death state after the bird has been revived.
			if(GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("death")){
				foreach(Animator a in animators){
					a.SetTrigger("resurrect");
				}
			}
		}
	}

	void FixedUpdate() {
		if(start){
			scoreobj.transform.position = menuscorepos;
			scoreobj.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
			var groundtiles = GameObject.FindGameObjectsWithTag("Ground");
			foreach(var o in groundtiles) {
				Vector3 temp = o.GetComponent<Transform>().position;
				temp.x -= Time.deltaTime;
				o.GetComponent<Transform>().position = temp;
			}
			var skytiles = GameObject.FindGameObjectsWithTag("Sky");
			foreach(var o in skytiles) {
				Vector3 temp = o.GetComponent<Transform>().position;
				temp.x -= 0.1f * Time.deltaTime;
				o.GetComponent<Transform>().position = temp;
			}
			foreach(Animator a in animators){
				a.SetTrigger("doFlap");
			}
			// Set only by clickstart; leaving start here resets the run counters, refills energy
			// and shows the 3 s warning.
			if(clicktofly){
				numofpipes = 0;
				coinsearn = 0;
				foekill = 0;
				score = 0;
				charshop = false;
				
				GoldBar.SetActive(true);
				BulletBar.SetActive(true);
				warning1.SetActive(true);
				warning2.SetActive(true);
				fireball.SetActive(true);
				warningtimer = 3;
				AmmoScript.currenergy = AmmoScript.maxenergy;
				
				// Swaps the two warning markers so they match the mirrored controls.
				if(ChangeCont){
					Vector3 temppos = warning1.transform.position;
					warning1.transform.position = warning2.transform.position;
					warning2.transform.position = temppos;
				}
				
				start = false;
				multiplierObj.SetActive(true);
				GameObject[] menus = GameObject.FindGameObjectsWithTag("Menu");
				foreach(GameObject menu in menus){
					menu.SetActive(false);
				}
				SetScore(0);
				foreach(GameObject o in GameObject.FindGameObjectsWithTag("Display")){
					if((o.name == "TitleText" || o.name == "NameText")){
						o.GetComponent<Text>().enabled = false;
					}
				}
				scoreobj.transform.position = scorepos;
				scoreobj.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
			}
		}
		


		if(God) {	
			GodMode();
			ProgressBar.SetActive(true);
		}

		if(Ghost) {
			GhostMode();
			ProgressBar.SetActive(true);
		}

		if(Slow) {
			SlowMode();
			ProgressBar.SetActive(true);
		}

		if(!dead){
			if(pipe){
				// Pipe is remembered on trigger entry and scored once the bird's x passes the
				// holder's x. Speed, flap force and gravity grow by 0.2% per pipe until
				// forwardSpeed reaches 1.5, about 203 pipes from speed 1.
				if(transform.position.x >= pipe.gameObject.transform.position.x) {
					pipe = null;
					score++;
					numofpipes++;
					EnemyScript.make = true;
					if(forwardSpeed < 1.5f){
						forwardSpeed *= 1.002f;
						flapSpeed *= 1.002f;
						GetComponent<Rigidbody2D>().gravityScale *= 1.002f;
					}
					UpdateScore();
				}
			}
				
		}

		if(dead){
			return;
		}

		GetComponent<Rigidbody2D>().AddForce(Vector2.right * forwardSpeed * GetComponent<Rigidbody2D>().mass);
		if(didFlap && !start){
			if(forwardSpeed == 0){
				GetComponent<Rigidbody2D>().gravityScale = 0.425f;
				forwardSpeed = 1f;
			}

			didFlap = false;
			foreach(Animator a in animators){
				a.SetTrigger("doFlap");
			}
			float fs;
			// A flap while already rising uses 65% force, so repeated taps climb more slowly.
			if(GetComponent<Rigidbody2D>().velocity.y > 0) {
				fs = flapSpeed * 0.65f;
			}else{
				fs = flapSpeed;
			}
			GetComponent<Rigidbody2D>().AddForce(Vector2.up * fs * GetComponent<Rigidbody2D>().mass);
		}
		if(GetComponent<Rigidbody2D>().velocity.y > 0){
			// Lerp clamps t to 0..1: rising at 3 or faster tilts 35°, falling at 2.5 or faster
			// tilts -90°, e.g. falling at 1.25 gives -45°.
			float angle = Mathf.Lerp(0, 35, GetComponent<Rigidbody2D>().velocity.y/3);
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}else{
			float angle = Mathf.Lerp(0, -90, -GetComponent<Rigidbody2D>().velocity.y/2.5f);
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
		if(errtime>0){
			errtime -= Time.deltaTime;
		}else{
			if(ErrorText.activeInHierarchy){
				ErrorText.SetActive(false);
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if(Ghost)
			return;
		// Ghost mode ignores every collision; an enemy already playing its death animation does
		// not kill the bird.
		if(collision.collider.tag != "Enemy" || !collision.gameObject.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlappyBirdDeath")){
			if(!resu){
				foreach(Animator a in animators){
					a.SetTrigger("death");
				}
			}
			// While an ad is playing, the hit still plays the death animation but does not set
			// dead.
			if(!dead&&!RewardVideo.adplaying){
				dead = true;
			}
			foreach(GameObject o in GameObject.FindGameObjectsWithTag("Display")){
				if(o.name == "GameOverText"){
					o.GetComponent<Text>().enabled = true;
				}
			}
		}
	}


	void OnTriggerEnter2D(Collider2D collider) {
			if(collider.tag == "Pipe Holder") {
				pipe = collider;
			}
	}
	public void clickstart(){
		if(!naming){
			clicktofly = true;
		}
		
	}

	/// <summary>
	/// Each fixed step while time remains, the bird shrinks by 1/1.05 until its x scale is at most
	/// 0.5; once time runs out it grows back by 1.05 per step and God clears only after the scale
	/// reaches 1.
	/// </summary>
	public static void GodMode() {
		if(PlayerObject.transform.localScale.x > 0.5f && GodTime>0f){
			PlayerObject.transform.localScale /= 1.05f;
		}
		GodTime -= Time.deltaTime;
		if(GodTime <= 0f) {
			if(PlayerObject.transform.localScale.x < 1f){
				PlayerObject.transform.localScale *= 1.05f;
			}else{
				God = false;
			}
		}
	}
	public static void GhostMode() {
		if(charsprite.color != Color.gray){
			charsprite.color = Color.gray;
		}

		// Obstacles are gathered on every call, so pipes and enemies spawned during ghost mode are
		// switched too.
		List<GameObject> obstacles = new List<GameObject>();
		foreach(GameObject o in GameObject.FindGameObjectsWithTag("Pipe")){
			obstacles.Add(o);
		}
		foreach(GameObject o in GameObject.FindGameObjectsWithTag("Enemy")){
			obstacles.Add(o);
		}

		if(GhostTime>0f){
			foreach(GameObject o in obstacles){
				if(o.tag == "Enemy"){
					o.gameObject.layer = 12;
				}else{
					o.gameObject.layer = 13;
				}
			}
		}
		if(GhostTime>0f){
			// Alpha pulses between about 0.2 and 0.9 in 0.035 steps; in the last 0.25 s it climbs
			// by 0.05 per step toward opaque.
			if(ghostopacity < 0.2f){
				ghostdiff = 0.035f;
			}else if(ghostopacity >= 0.9f){
				ghostdiff = -0.035f;
			}
			if(GhostTime < 0.25f){
				ghostdiff = 0.05f;
			}
			ghostopacity += ghostdiff;
			Color color = charsprite.color;
			color.a = ghostopacity;
			charsprite.color = color;

		}
		GhostTime -= Time.deltaTime;
		// On expiry the tint resets to white and enemies go back to layer 8, other obstacles to
		// layer 0.
		if(GhostTime <= 0f) {
			Ghost = false;
			charsprite.color = Color.white;
			foreach(GameObject o in obstacles){
				if(o.tag == "Enemy"){
					o.gameObject.layer = 8;
				}else{
					o.gameObject.layer = 0;
				}
			}
		}
	}
	public static void SlowMode() {
		SlowTime -= Time.deltaTime;
		if(SlowTime <= 0f) {
			Slow = false;
		}
	}

	public static void UpdateScore() {
		GameObject.FindGameObjectWithTag("Score").GetComponent<Text>().text = score.ToString();
	}
	void SetScore(int a) {
		GameObject.FindGameObjectWithTag("Score").GetComponent<Text>().text = a.ToString();
	}

	/// <summary>
	/// Finds the slot whose value is at or below score while the next slot is above it, or the last
	/// slot if score beats the top. The lower entries shift down and the lowest drops out. Example:
	/// [1,3,5,7,9] with score 6 gives entry 2 and [3,5,6,7,9]. A score below highscore[0] changes
	/// nothing.
	/// </summary>
	public static void UpdateHighScore() {
		int entry = -1;

		for(int i = 0;i<highscore.Length;i++){
			if(i < highscore.Length - 1){
				if(score >= highscore[i] && score < highscore[i+1]){
					entry = i;
				}
			}else if(score >= highscore[i]){
				entry = i;
			}
		}
		if(entry != -1){
			for(int i = 0;i<entry;i++){
				highscore[i] = highscore[i+1];
			}
		
			highscore[entry] = score;
		}
	}

	public void FireBullet(){
			// Needs energy above 45% of one shot's cost and an unpaused game; with Slow active,
			// two more bullets fan out at ±10°.
			if(AmmoScript.currenergy > AmmoScript.enercost*0.45f && Time.timeScale != 0) 
			{
				AmmoScript.Shot();
				Instantiate(BulletPrefab, transform.position + Vector3.right*0.25f + Vector3.up*0.01f, Quaternion.Euler(0f,0f,0f));

				if(Slow){
					Instantiate(BulletPrefab, transform.position + Vector3.right*0.2f + Vector3.up*0.2f, Quaternion.Euler(0f,0f,10f));
					Instantiate(BulletPrefab, transform.position + Vector3.right*0.2f + Vector3.down*0.2f, Quaternion.Euler(0f,0f,-10f));

				}
			}
	}

	public void OpenCharShop(){
		charshop = true;
		SpriteRenderer[] renderers = PlayerObject.GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer s in renderers){
			s.enabled = false;
		}
		GameObject[] menus = GameObject.FindGameObjectsWithTag("Menu");
		foreach(GameObject menu in menus){
			menu.SetActive(false);
		}
		GameObject scoreobj = GameObject.FindGameObjectWithTag("Score");
		scoreobj.GetComponent<Text>().enabled = false;
		foreach(GameObject o in GameObject.FindGameObjectsWithTag("Display")){
			if(o.name == "TitleText"){
				o.GetComponent<Text>().enabled = false;
			}
		}
		GameObject[] pipes = GameObject.FindGameObjectsWithTag("Pipe Holder");
		foreach(GameObject pipe in pipes){
			// Pipe holders are destroyed, not hidden; CloseCharShop reloads the scene to rebuild
			// everything.
			Destroy(pipe);
		}
		GameObject t = GameObject.Find("CharShopTitle");
		t.GetComponent<Text>().enabled = true;
	}
	public void CloseCharShop(){
		Application.LoadLevel(Application.loadedLevel);
	}

	public static void Resurrect(){
		dead = false;
		resu = true;
		usedresu = true;
		// A revived bird gets 3 s of ghost mode and full energy, and is moved to y 1.1.
		GhostTime = 3;
		AmmoScript.currenergy = AmmoScript.maxenergy;
		Ghost = true;
		Vector3 pos = PlayerObject.transform.position;
		pos.y = 1.1f;
		PlayerObject.transform.position = pos;

		foreach(GameObject o in GameObject.FindGameObjectsWithTag("Display")){
			if(o.name == "GameOverText"){
				o.GetComponent<Text>().enabled = false;
			}
		}
	}

	public void EnterName(){
		if(Application.internetReachability!=NetworkReachability.NotReachable){
			namepanel.SetActive(true);
		}else{
			Error("No Internet Connection");
		}
		
		
	}

	public void Error(string err){
		ErrorText.SetActive(true);
		// FixedUpdate counts errtime down and hides the text once it runs out, so each error shows
		// for about 3 s.
		errtime = 3f;
		ErrorText.GetComponent<Text>().text = "Error: " + err;
	}

}
