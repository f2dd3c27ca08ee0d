/*
 * Draws the bullet-energy bar as a textured IMGUI box, laid out for a 946×532 screen and scaled to
 * the real one, and hides itself while the game is still at the menu.
 */
using UnityEngine;

public class BulletProgress : MonoBehaviour {
    public float BulletDisplay;
    public Texture2D emptyTex;
    public Texture2D fullTex;

    Vector3 scale;
    private	Vector2 boxpos = new Vector2 (765,40);
	private	Vector2 boxsize = new Vector2 (120,20);

    float originalWidth = 946f;
    float originalHeight = 532f;

    void OnGUI() 
    {
		scale.x = Screen.width/originalWidth;
		scale.y = Screen.height/originalHeight;
		scale.z = 1;
		var svMat = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);

        GUI.BeginGroup(new Rect(boxpos.x, boxpos.y, boxsize.x, boxsize.y));
        GUI.Box(new Rect(0,0,boxsize.x,boxsize.y),emptyTex);

        // The filled part is a clip region anchored to the right edge: at 0.25 it starts at x 90
        // and is 30 wide.
        GUI.BeginGroup(new Rect(boxsize.x * (1-BulletDisplay),0,boxsize.x * BulletDisplay,boxsize.y));
        GUI.Box(new Rect(0,0,boxsize.x,boxsize.y),fullTex);
        GUI.EndGroup();
        GUI.EndGroup();
        GUI.matrix = svMat;
    }

    void Update()
    {
        // The fill fraction is current over maximum energy, read once per frame.
        BulletDisplay = AmmoScript.currenergy/AmmoScript.maxenergy;
        if(BirdMove.start)
        {
            gameObject.SetActive(false);
        }
    }
}
