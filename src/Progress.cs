using UnityEngine;

public class Progress : MonoBehaviour {
	
	public float barDisplay;
	public Texture2D emptyTex;
	public Texture2D fullTex;
	private Vector2 boxpos = new Vector2 (370,15);
	private Vector2 boxsize = new Vector2 (200,20);
	private float originalWidth = 946; //Set the x and y scale
	private float originalHeight = 532;
	private Vector3 scale;
	
	void OnGUI() {
		// Layout is in a 946 by 532 reference space; this matrix scales it to the real screen.
		scale.x = Screen.width/originalWidth; // Calculate scaletrue values
		scale.y = Screen.height/originalHeight;
		scale.z = 1;
		
		Matrix4x4 svMat = GUI.matrix;   //Store current matrix
		
		// Substitute matrix - only this line is needed to make automatic-resizing GUI
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);

		GUI.color = Color.green;
		GUI.BeginGroup(new Rect(boxpos.x, boxpos.y, boxsize.x, boxsize.y)); //Calls group to put everything inside
		GUI.color = Color.green;
		GUI.Box(new Rect(0,0, boxsize.x,boxsize.y), emptyTex); //Draws the actual progress bar
		// The inner group clips the full texture to barDisplay of the width, so only that share
		// shows.
		GUI.BeginGroup(new Rect(0,0, boxsize.x * barDisplay, boxsize.y));
		GUI.Box(new Rect(0,0, boxsize.x,boxsize.y), fullTex);
		GUI.color = Color.green;
		GUI.EndGroup();
		GUI.EndGroup();
		GUI.matrix = svMat; // Restore matrix before returning
	}
	
	void Update () {
		if (BirdMove.God || BirdMove.Ghost || BirdMove.Slow)
		{
			// Only one bar is shown: God wins over Ghost, and Ghost over Slow.
			if (BirdMove.God)
			{
				// Fraction of time left, e.g. 1.75 s left of 3.5 s gives 0.5, filling half the
				// bar.
				barDisplay = BirdMove.GodTime / Upgrades.GodUpgradeTime; //Displays and calculates progress bar for Godmode
			} else if (BirdMove.Ghost)
			{
				barDisplay = BirdMove.GhostTime / Upgrades.GhostUpgradeTime; //Displays and calculates progress bar for Ghostmode
			} else if (BirdMove.Slow)
			{
				barDisplay = BirdMove.SlowTime / Upgrades.SlowUpgradeTime; //Displays and calculates progress bar for Slow
			}
		} else
		{
			// With no power-up active the bar hides itself, and its Update stops running.
			gameObject.SetActive(false);
		}
	}
}
