/*
 * Scales a layer by its z position so it fills the screen, also in edit mode. It recomputes only
 * when the floored height/width ratio changes.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FullScreenUILayer : MonoBehaviour {

	public float wideScreenValue =1.92f;
	public WideScreenScaleController wideScreen;
	public float scaleValue = 0.573f;

	float offSet;
	float scale;
	private float resolution;

	// Use this for initialization
	void Start () {
	
	}



	
	// Update is called once per frame
	void Update () {
        var a = Mathf.Max(0.5625f, (float)Screen.height / Screen.width); 

        if ( a != resolution )
        {
			var rectZ = GetComponent<RectTransform> ();
			float ratio = Mathf.Min (1.77f, (float)Screen.width / Screen.height);
			if (wideScreen != null) {
				//1.77 version, compensate for bigger size screen
				if (wideScreen.IsWideScreen){
					ratio /= wideScreenValue;
				}
			}
			
			offSet = ratio * scaleValue * rectZ.localPosition.z;
	        // Example: ratio 1.77, scaleValue 0.573 and z 100 give an offSet of about 101.4, so
	        // scale is (202.8 + 979) / 979 ≈ 1.207.
	        scale = (offSet*2f + 979) / 979f;			
		    
		    rectZ.localScale = Vector3.one * scale;
		    
			resolution = a;
		}
	}
}
