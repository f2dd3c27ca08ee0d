using UnityEngine;
using UnityEngine.UI;
public class GoldProgress : MonoBehaviour {
    private Vector2 boxpos = new Vector2(80, 83);
    private Vector2 boxsize = new Vector2(85, 15);
    public float GoldDisplay;
    public Texture2D emptyTex;
    public Texture2D fullTex;
    /// <summary>
    /// Layout constants are in a 946x532 reference resolution and scaled to the real screen on each
    /// OnGUI call.
    /// </summary>
    private float originalWidth = 946f;  // define here the original resolution
    private float originalHeight = 532f; // you used to create the GUI contents 
    private Vector3 scale;
    void OnGUI()
    {
        // compute a scale value based on current width
        scale.x = Screen.width / originalWidth; 

        // compute a scale value based on current height
        scale.y = Screen.height / originalHeight;

        
        scale.z = 1;

        // cache default matrix
        Matrix4x4 svMat = GUI.matrix; 

        // scale all screen drawing
        GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, scale); 

        GUI.BeginGroup(new Rect(boxpos.x, boxpos.y, boxsize.x, boxsize.y));
        GUI.Box(new Rect(0, 0, boxsize.x, boxsize.y), emptyTex);

        // The inner group clips the full texture to the GoldDisplay fraction of the bar width.
        GUI.BeginGroup(new Rect(0, 0, boxsize.x*GoldDisplay, boxsize.y));
        GUI.Box(new Rect(0, 0, boxsize.x, boxsize.y), fullTex);
        GUI.EndGroup();
        GUI.EndGroup();
        // The matrix must be restored, or other OnGUI drawing would inherit this scale.
        GUI.matrix = svMat; // restore matrix
    }
    // Update is called once per frame
	void Update () {
        float shift = 0;
        // The bar moves right at multiplier 10 and above, and again at 20, to make room for the
        // wider multiplier text.
        if (CoinsController.multiplier >= 10)
        {
            shift = 15;
            if (CoinsController.multiplier >= 20)
            {
                shift = 20;
            }
        }
        // Fraction of the streak needed for the next multiplier, which Coins reaches at multiplier
        // + 10. For example, a streak of 5 at x1 shows 5/10.
        GoldDisplay = CoinsController.streak / (CoinsController.multiplier + 9f);
        boxpos.x = 80f + shift;
        if (BirdMove.start)
        {
           
            gameObject.SetActive(false);
        }
        
	}
}
