/*
 * When this key (Escape by default) is pressed, sends the sibling UIButtonMessage's function to
 * its target, with this GameObject as the argument.
 */
using UnityEngine;

[RequireComponent(typeof(UIButtonMessage))]

public class UIButtonShortcutKey : MonoBehaviour {
	
	public KeyCode keyCode = KeyCode.Escape;
	/// <summary>
	/// Static, so tempDisable switches shortcuts off for every instance at once until it is
	/// cleared.
	/// </summary>
	static public bool	s_bDisable;

	public static bool tempDisable{
		set{ s_bDisable = value; }
	}

	/* ---------------------- */
	void Start () {
	}
	
	/* ---------------------- */
	void Update () {
		// Skipped while a UI input field has focus.
		if( UICamera.inputHasFocus == false && s_bDisable == false ){
			if( keyCode == KeyCode.None )return;

			if( Input.GetKeyDown( keyCode ) ){
				UIButtonMessage button = GetComponent<UIButtonMessage>();
				if( button.target != null && string.IsNullOrEmpty(button.functionName) == false ){
					button.target.SendMessage( button.functionName, gameObject, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
