/*
 * In edit mode and play mode, forces the sibling UIRoot to fixed-size scaling and recomputes its
 * manualHeight so a manualWidth x manualHeight design fits the screen. The height grows when the
 * screen is narrower than the design's aspect ratio.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRootScale : MonoBehaviour {
	private UIRoot uiRoot_;

	public int manualWidth = 1280;
	public int manualHeight = 720;
	
	public float ratio
	{
		get
		{
			if (!uiRoot_) return 1.0f;
			// Returns screen pixels per UI unit vertically, or 1 without a UIRoot.
			return (float)Screen.height / (float)uiRoot_.manualHeight;
		}
	}

	void Awake(){
		uiRoot_ = GetComponent<UIRoot>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!uiRoot_) return;
		if (manualWidth <= 0) return;
		if (manualHeight <= 0) return;
		
		int newHeight = manualHeight;
		
		// A 1280x720 design on a 1024x768 screen gives aspect 768*1280/(1024*720), about 1.333, so
		// newHeight is 960; wider screens keep 720.
		float aspect = (float)(Screen.height * manualWidth) / (float)(Screen.width * manualHeight);
		if (aspect > 1.0f)
			newHeight = (int)(newHeight * aspect);
		
		if (uiRoot_.scalingStyle != UIRoot.Scaling.FixedSize) uiRoot_.scalingStyle = UIRoot.Scaling.FixedSize;
		if (uiRoot_.manualHeight != newHeight) uiRoot_.manualHeight = newHeight;
		
		// Opens the min and max limits so they cannot override manualHeight.
		if (uiRoot_.minimumHeight > 1) uiRoot_.minimumHeight = 1;
		if (uiRoot_.maximumHeight < int.MaxValue) uiRoot_.maximumHeight = int.MaxValue;
	}
}
