using UnityEngine;

/// <summary>
/// Sends functionName to target either once the button has been held for pressTime seconds, or on a
/// plain click when long press is off.
/// </summary>
public class UIButtonLongpress : MonoBehaviour{
	/// <summary>
	/// 長押し判定を有効にするか
	/// trueなら押し続けて長押し時間が経過した時にメッセージが送信される
	/// falseならクリックした時にメッセージが送信される
	/// </summary>
	public bool enableLongpress = true;
	/// <summary>
	/// Seconds the press must last; the check uses &gt;=, so 0 fires on the first Update after the
	/// press.
	/// </summary>
	public float pressTime = 3.0f;
	/// <summary>
	/// The game object that will receive the OnClick or OnLongpress message.
	/// </summary>
	public GameObject target;
	/// <summary>
	/// The name of the function to send a message to.
	/// </summary>
	public string functionName;
	/// <summary>
	/// Whether the message will be sent to the target or its children.
	/// </summary>
	public bool includeChildren = false;
	/// <summary>
	/// Tooltip object that is shown when longpress starts and closed when its release
	/// </summary>
	public GameObject tooltip;

	/* ------------------------- */
	private bool	m_bPressing;	// 押し中
	private float	m_PressStartTime;
	/* ------------------------- */

	/* ------------------------- */
	void Start(){
		m_bPressing = false;
		TooltipVisible( false );
	}
	/* ------------------------- */
	private void TooltipVisible( bool p_bVisible ){
		if( tooltip != null ){
			tooltip.SetActive( p_bVisible );
		}
	}

	/* ------------------------- */
	// 押し続けている時に呼ばれるに呼ばれます。
	void Update(){
		if( enabled && enableLongpress && m_bPressing ){
			if( Time.time - m_PressStartTime >= pressTime ){
				// Clearing the pressing flag first makes a long press fire only once per hold.
				m_bPressing = false;
				TooltipVisible( false );
				Send();
			}
		}
	}
	/* ------------------------- */

	/// <summary>
	/// Raises the press event.
	/// </summary>
	private void OnPress( bool isPressed ){
		Debug.Log("UIButtonLongpress " + isPressed );
		// With long press off, presses are ignored and only OnClick sends.
		if( enabled && enableLongpress ){
			if( isPressed == true ){
				m_PressStartTime = Time.time;
				m_bPressing = true;
				TooltipVisible( true );
			}else{
				m_bPressing = false;
				TooltipVisible( false );
			}
		}
	}
	
	/// <summary>
	/// Raises the click event.
	/// </summary>
	private void OnClick(){
		Debug.Log("UIButtonLongpress OnClick");
		if( enabled && !enableLongpress ){
			Send();
		}
	}

	void Send() {
		if( string.IsNullOrEmpty(functionName) )return;
		// Falls back to this object and keeps it as the target for later sends.
		if( target == null )target = gameObject;

		if( includeChildren ){
			Transform[] transforms = target.GetComponentsInChildren<Transform>();
			for(int i = 0, imax = transforms.Length; i < imax; ++i){
				Transform t = transforms[i];
				// The argument is always this button's object, even when sending to target's
				// children.
				t.gameObject.SendMessage( functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}else{
			target.SendMessage( functionName, gameObject, SendMessageOptions.DontRequireReceiver );
		}
	}
}
