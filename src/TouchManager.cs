/*
 * Turns Unity touches and the left mouse button into TouchData messages sent with SendMessage to
 * the target object. The target is this GameObject unless one was assigned before Start. Touches
 * take precedence: the mouse is only read on frames with no touches. In that case it acts as
 * finger 0, with its deltas measured against the position and time saved at the end of the
 * previous mouse frame.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
	/// <summary>
	/// 接触検知したコールバック先のオブジェクト
	/// </summary>
	private GameObject target;
	/// <summary>
	/// Mouse position and time saved after each mouse frame, so the next frame can derive
	/// deltaPosition and deltaTime from them.
	/// </summary>
	private Vector3 m_MousePositionLast;
	private float	m_MouseTimeLast;

	/// <summary>
	/// Set on button-down and cleared only when button-up is seen, so a held mouse keeps sending
	/// onTouchPress every frame.
	/// </summary>
	private bool	m_bMouseInput;	// マウスタッチ操作入力

	private bool	m_bTouching;	// タッチ中
	
	/* ----------------------- */

	/* プロパティ */
	public Camera camera;

	public GameObject Target
	{
		get { return target; }
		set { target = value; }
	}
	
	/* ----------------------- */

	/* 関数 */
	void Start(){
		Debug.Log("TouchManager::Start()");
		// A Target assigned before Start is kept; otherwise messages go to this GameObject.
		if( target == null ){
			target = gameObject;
		}
	}

	void Update(){
		if( Input.GetMouseButton( 0 ) ){
			Ray ray = camera.ScreenPointToRay( Input.mousePosition );
		}

		if (Input.touchCount > 0 ) {
			// タッチ時
			m_bTouching = true;
			for( int i = 0; i < Input.touchCount; ++i ){
				Touch touch = Input.GetTouch(i);

				TouchData t;
				t.fingerId = touch.fingerId;
				t.position = touch.position;
				t.deltaPosition = touch.deltaPosition;
				t.deltaTime = touch.deltaTime;
				t.phase = touch.phase;
				switch( touch.phase ){
				case TouchPhase.Began:
					target.SendMessage("onTouchBegin", t, SendMessageOptions.DontRequireReceiver );
					break;
				case TouchPhase.Moved:
				// Moved and Stationary both map to onTouchPress, so a finger that is down gets one
				// press message per frame whether or not it moves.
				case TouchPhase.Stationary:
					target.SendMessage("onTouchPress", t, SendMessageOptions.DontRequireReceiver );
					break;
				case TouchPhase.Ended:
					target.SendMessage("onTouchEnd", t, SendMessageOptions.DontRequireReceiver );
					break;
				case TouchPhase.Canceled:
					target.SendMessage("onTouchCancel",t);
					break;
				}
			}
		}else{
			m_bTouching = false;
		}

		if( m_bTouching == false ){
			// マウス入力
			if( m_bMouseInput == false && Input.GetMouseButtonDown(0) ){
				// マウスタッチを開始する
				m_bMouseInput = true;
			}

			if( m_bMouseInput ){
				if( Input.GetMouseButtonDown(0) ){
					// Resetting the saved position and time on the down frame gives onTouchBegin
					// zero deltas.
					m_MousePositionLast = Input.mousePosition;
					m_MouseTimeLast = Time.time;
				}
				TouchData t;
				t.fingerId = 0;
				t.position = Input.mousePosition;
				t.deltaPosition = Input.mousePosition - m_MousePositionLast;
				t.deltaTime = Time.time - m_MouseTimeLast;
				if( Input.GetMouseButtonDown(0) ){
					// タッチ操作開始
					t.phase = TouchPhase.Began;
					target.SendMessage("onTouchBegin", t, SendMessageOptions.DontRequireReceiver );
				}else if( Input.GetMouseButtonUp(0) ){
					// タッチ操作終了
					t.phase = TouchPhase.Ended;
					target.SendMessage("onTouchEnd", t, SendMessageOptions.DontRequireReceiver );
					m_bMouseInput = false;
				}else if( Input.GetMouseButton(0) ){
					t.phase = TouchPhase.Moved;
					target.SendMessage("onTouchPress", t, SendMessageOptions.DontRequireReceiver );
				}
				// Saved after dispatch, so deltas span one frame: a mouse at (100,50) then
				// (110,50) gives deltaPosition (10,0,0).
				m_MousePositionLast = Input.mousePosition;
				m_MouseTimeLast = Time.time;
			}
		}
	}
	/* ----------------------- */

	// タッチ情報
	public struct TouchData{
		/// <summary>
		/// Always 0 for mouse input; position is a Vector3, so touch positions get z = 0.
		/// </summary>
		public int		fingerId;
		public Vector3	position;
		public	Vector3	deltaPosition;
		public float	deltaTime;
		public	TouchPhase	phase;
	}
}
