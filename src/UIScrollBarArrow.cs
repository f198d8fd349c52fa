/*
 * At Start, adds a UIButtonMessage to each arrow button so that pressing it calls a step handler
 * here. Each handler moves the scroll bar value by one step, clamped to 0 to 1.
 */
using UnityEngine;

public class UIScrollBarArrow : MonoBehaviour {

	public UIPanel		scrollPanel;
	public UIScrollBar	scrollBar;
	public UIGrid		scrollGrid;
	public UIImageButton upArrow;
	public UIImageButton downArrow;

	// Use this for initialization
	void Start () {
		UIButtonMessage bm;
		bm = upArrow.gameObject.AddComponent<UIButtonMessage>();
		bm.target = gameObject;
		bm.functionName = "onUpArrowButtonDidPress";
		bm.trigger = UIButtonMessage.Trigger.OnPress;
		bm = downArrow.gameObject.AddComponent<UIButtonMessage>();
		bm.target = gameObject;
		bm.functionName = "onDownArrowButtonDidPress";
		bm.trigger = UIButtonMessage.Trigger.OnPress;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void onUpArrowButtonDidPress(){
		Debug.Log ("onUpArrowButtonDidPress");
		float dy = 0.0f;
		if( scrollGrid.maxPerLine > 1 ){
			// Visible rows are clip height divided by cell height, and the step is one over
			// maxPerLine minus that. With maxPerLine 10, clip 300 and cell 100, there are 3
			// visible rows and 7 remain, so dy is about 0.143. When maxPerLine is 1 or less, or no
			// rows remain, dy is 0 and nothing moves.
			int lineNum = (int)(scrollPanel.clipRange.w / scrollGrid.cellHeight);
			lineNum = scrollGrid.maxPerLine - lineNum;
			if( lineNum > 0 ){
				dy = 1.0f / lineNum;
			}
		}
		float v = scrollBar.scrollValue - dy;
		if( v < 0.0f ){
			v = 0.0f;
		}
		scrollBar.scrollValue = v;
	}
	
	void onDownArrowButtonDidPress(){
		Debug.Log ("onDownArrowButtonDidPress");
		float dy = 0.0f;
		if( scrollGrid.maxPerLine > 1 ){
			// Same step as the up arrow, added instead of subtracted and clamped at 1.
			int lineNum = (int)(scrollPanel.clipRange.w / scrollGrid.cellHeight);
			lineNum = scrollGrid.maxPerLine - lineNum;
			if( lineNum > 0 ){
				dy = 1.0f / lineNum;
			}
		}
		float v = scrollBar.scrollValue + dy;
		if( v > 1.0f ){
			v = 1.0f;
		}
		scrollBar.scrollValue = v;
	}
}
