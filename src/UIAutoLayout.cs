/*
 * Every frame, resizes and pins the UISprite components on this GameObject to a virtual screen
 * size. That size is 1024x768 with no UIRoot. With a UIRoot, the height is its manualHeight and
 * the width follows the screen aspect ratio.
 */
using UnityEngine;

public class UIAutoLayout : MonoBehaviour {

	public bool scaleMatchW = false;
	public bool scaleMatchH = false;
	public bool alignLeft = false;
	public bool alignRight = false;
	public bool alignTop = false;
	public bool alignBottom = false;
	public UIRoot uiRoot = null;

	// Use this for initialization
	void Start () {
		calcScale ();
	}
	
	// Update is called once per frame
	void Update () {
		calcScale ();
	}

	private void calcScale(){
		float uiW = 1024.0f;
		float uiH = 768;
		float screenRetio = (float)Screen.width / (float)Screen.height;
		
		if ( uiRoot != null ){
			// With manualHeight 720 on a 1920x1080 screen, uiH is 720.5 and uiW is
			// 720.5*1.778+0.5, about 1281.4.
			uiH = (uiRoot.manualHeight + 0.5f);
			uiW = uiH * screenRetio + 0.5f;
		}
		
		Vector3 screenSize = new Vector3( uiW, uiH, 0.0f );
		
		UISprite[] sprites = GetComponents<UISprite>();
		foreach( UISprite sprite in sprites ){
			Vector3 localScale =  sprite.transform.localScale;
			if( scaleMatchW ){
				localScale.x = screenSize.x;
			}
			if( scaleMatchH ){
				localScale.y = screenSize.y;
			}
			sprite.transform.localScale = localScale;
			
			Vector3 localPosition = sprite.transform.localPosition;
			if( alignLeft ){
				// Left wins over right and top wins over bottom when both are set; positions are
				// measured from the centre.
				localPosition.x = -(screenSize.x/2.0f);
			}else if( alignRight ){
				// Right and bottom alignment shift by the sprite's own scale, so its extent ends
				// at that edge.
				localPosition.x = (screenSize.x/2.0f) - localScale.x;
			}
			if( alignTop ){
				localPosition.y = (screenSize.y / 2.0f);
			}else if( alignBottom ){
				localPosition.y = -(screenSize.y/2.0f) + localScale.y;
			}
			sprite.transform.localPosition = localPosition;
		}
	}
}
