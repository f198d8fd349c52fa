/*
 * Fits the view to a fixed design height every frame, through the NGUI root's manual height when
 * there is one, else through the camera's orthographic size. ScreenToWorld maps screen pixels into
 * a design space centred on the origin.
 */
using UnityEngine;

public class AutoScreenSize : MonoBehaviour
{
	public	float		screenHeight	= 768;
	
	void Awake(){ Debug.Log("AutoScreenSize::Awake()"); }
	
	void Update()
	{
		CalcHeight();
	}

	void CalcHeight()
	{
		UIRoot ngui = gameObject.GetComponent<UIRoot>();
		if( ngui != null ){
			float ratio	= (float)Screen.height / (float)Screen.width;
			ngui.manualHeight	= (int)( screenHeight * ratio );
		}else{
			Camera camera = GetComponent<Camera>();
			camera.orthographicSize = screenHeight / 2;
		}
	}	         
	
	public static Vector3 ScreenToWorld( Vector3 screenPos ){
		float nativeWidth, nativeHeight;
		// Example: 1024x768 gives an aspect of 1.33, so the width is 480 and the height is
		// (480*768)/1024 = 360 in integer division; pixel x 0 maps to -240.
		float aspect = (float)Screen.width / Screen.height;
		// 3：2 or (3:2 ~ 3:4 )
		if( aspect < 1.5f ){
			nativeWidth = 480;
			nativeHeight = (int)( nativeWidth * Screen.height ) / Screen.width;
		}else{
			nativeHeight= 720;
			nativeWidth = (int)( nativeHeight * Screen.width ) / Screen.height;
		}

		float rx = screenPos.x * nativeWidth / Screen.width - nativeWidth/2;
		float ry = screenPos.y * nativeHeight / Screen.height - nativeHeight/2;
		Vector3 pos;
		pos.x	= rx;
		pos.y	= ry;
		pos.z	= 0;
		
		return pos;
	}
}
