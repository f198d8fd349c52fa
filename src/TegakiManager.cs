/*
 * Draws single-finger strokes as LineRenderer objects under root and sends the same touches to a
 * HandReconManager for handwriting recognition. Update only takes touches whose ray hits this
 * object's collider first. A begin creates a line, each move appends a point, and an end closes
 * the line and tells the recognizer the stroke is over. onReconStart asks for a result, which
 * comes back through onReconEnd into dbgLabel. onReconClear destroys every line, re-clears the
 * drawing camera's image and clears the recognizer.
 */
using UnityEngine;
using System.Collections;

public class TegakiManager : MonoBehaviour
{
	public Camera	screenCamera;
	public Camera	tegakiCamera;

	public Transform	root;
	public Material		lineMaterial;

	public HandReconManager handReconManager;

	public UILabel	dbgLabel;

	private System.Collections.ArrayList	m_Lines;
	private LineRenderer	m_LineRender;

	private static float	c_LineWidth = 0.02f;

	/// <summary>
	/// Minimum travel in screen pixels between stored points. Shorter moves are skipped and
	/// m_PosLast stays put, so slow drags still add a point once they reach this distance.
	/// </summary>
	private static float	c_VertMinimumDist = 4;
	/// <summary>
	/// When a line holds this many vertices, the next kept move closes it and starts a new line at
	/// the same point, so one stroke can span several LineRenderer objects.
	/// </summary>
	private static int		c_VertMaxPerObject = 256;

	/// <summary>
	/// Cap on closed lines. When it is reached, LineCreate sets m_bFull and no more points are
	/// added until LineClear resets it.
	/// </summary>
	private static int		c_LineMax	= 1024;

	private int				m_nVertNum;

	private static string	c_DrawLayer	= "Default";

	private static float	c_LineZ		= 1.73f;

	private Vector3			m_PosLast;

	private void Start()
	{
		// The camera never renders on its own schedule; OffScreen_Clear_Exec drives it with
		// explicit Render calls.
		tegakiCamera.enabled = false;

		m_LineRender = null;
		m_Lines	= new System.Collections.ArrayList(256);

		m_bFull = false;
	}

	private void Update()
	{
		// Frames with two or more fingers are ignored entirely.
		if ( Input.touchCount == 1 )
		{
			Touch	touch = Input.touches[0];
			Ray		ray = screenCamera.ScreenPointToRay( Input.touches[0].position );

			RaycastHit	hit;
			// An end is taken wherever the finger is lifted, so a stroke that left the collider
			// is still closed.
			if ( ( Physics.Raycast( ray.origin, ray.direction, out hit, Mathf.Infinity ) &&
				 (hit.collider == gameObject.collider) ) ||
				 touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
			{
				switch( touch.phase )
				{
				case TouchPhase.Began:
					{
						Debug.Log( "Ray Touch Begin" );
						
						LineCreate( ConvPoint( touch.position ) );
						m_PosLast = Input.touches[0].position;
						
						// The recognizer takes y measured from the top of the screen, so
						// Screen.height minus y flips Unity's bottom-up touch y.
						handReconManager.touchStart( touch.position.x, Screen.height - touch.position.y);
					}
					break;
					
				case TouchPhase.Moved:
					Debug.Log( "Ray Touch Moved[" + m_nVertNum + "] " + touch.position.x + ", " + touch.position.y );
					if ( m_LineRender != null )
					{
						// Compared in screen pixels before conversion; both vectors come from
						// touch positions, so z is zero.
						float	fDist = Vector3.Distance( m_PosLast, touch.position );
						if ( fDist < c_VertMinimumDist )
							break;
						m_PosLast = touch.position;
						
						Vector3		vec3Pos = ConvPoint( touch.position );
						
						if ( m_nVertNum >= c_VertMaxPerObject )
						{
							// LineClose adds vec3Pos as the last vertex and LineCreate starts the
							// next line at it, so the two pieces join with no gap.
							LineClose( vec3Pos );
							LineCreate( vec3Pos );
						}
						else
							LineAddPoint( vec3Pos );
						
						Debug.Log( "-----------> " + vec3Pos.x + ", " + vec3Pos.y );

						handReconManager.touchMove(touch.position.x, Screen.height - touch.position.y);
					}
					break;
					
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					{
						Debug.Log( "Ray Touch End" );
						// Only a stroke whose begin created a line is closed and reported to the
						// recognizer.
						if ( m_LineRender != null )
						{
							Vector3		vec3Pos = ConvPoint( touch.position );
							LineClose( vec3Pos );

							handReconManager.touchEnd();
						}
					}
					break;
				}
			}
		}
	}

	//-------------------------------------------------------------------

	private void LineCreate( Vector3 pos )
	{
		if ( m_Lines.Count >= c_LineMax )
		{
			m_bFull = true;
			return;
		}

		GameObject		obj	= new GameObject();
		obj.name = "Line" + m_Lines.Count;

		m_LineRender = obj.AddComponent<LineRenderer>();
		m_LineRender.SetVertexCount(1);
		m_LineRender.SetPosition( 0, pos );
		m_LineRender.SetWidth(c_LineWidth, c_LineWidth);
		m_LineRender.SetColors(Color.white, Color.grey);
		m_LineRender.material = lineMaterial;
		m_nVertNum = 1;

		// LayerMask.NameToLayer returns -1 if the named layer does not exist.
		obj.layer = LayerMask.NameToLayer(c_DrawLayer);

		// With an identity local transform under root, the values from ConvPoint become positions
		// local to root.
		obj.transform.parent = root;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;

	}

	//-------------------------------------------------------------------

	private bool	m_bFull;

	private void LineAddPoint( Vector3 pos )
	{
		if ( m_bFull )
			return;

		++m_nVertNum;
		m_LineRender.SetVertexCount( m_nVertNum );
		m_LineRender.SetPosition( m_nVertNum-1, pos );
	}

	//-------------------------------------------------------------------

	private void LineClose( Vector3 pos )
	{
		if ( m_bFull )
			return;

		LineAddPoint( pos );
		m_Lines.Add( m_LineRender );

		m_LineRender = null;
	}

	//-------------------------------------------------------------------

	private void LineClear()
	{
		if ( m_Lines == null )
			return;
		
		foreach( LineRenderer render in m_Lines )
			Destroy( render.gameObject );
		
		// A line still being drawn is not in m_Lines yet, so it needs its own Destroy.
		if ( m_LineRender != null )
		{
			Destroy( m_LineRender.gameObject );
			m_LineRender = null;
		}
		m_Lines.Clear();
		m_bFull = false;
	}

	//-------------------------------------------------------------------

	private bool	m_bOffScreenLock;

	private Vector3 ConvPoint( Vector3 pos )
	{
		Vector3		vRet	= pos;

		// Maps a screen pixel to x in −aspect..aspect and y in −1..1 around the screen centre.
		// Example at 1024x768 with aspect 1.333: (768, 576) gives 256, 192, then 512, 384, then x
		// 682.7, and finally (0.667, 0.5). Screen.width / 2 is integer division.
		vRet.x -= Screen.width / 2;
		vRet.y -= Screen.height / 2;

		vRet.x *= 2;
		vRet.y *= 2;

		vRet.x *= tegakiCamera.aspect;
		vRet.x /= Screen.width;
		vRet.y /= Screen.height;

		vRet.z = c_LineZ;

		return vRet;
	}

	private void OffScreen_Clear()
	{
		m_bOffScreenLock	= true;
		StartCoroutine( "OffScreen_Clear_Exec" );
	}

	private IEnumerator OffScreen_Clear_Exec()
	{
		LineClear();
		
		// Destroy only takes effect at the end of the frame, so waiting one frame keeps the
		// deleted lines out of the render below.
		yield return 0;
		
		// A single render with Skybox clears the camera's target to its background. Switching back
		// to Depth means later renders by this camera keep the earlier colour.
		tegakiCamera.clearFlags = CameraClearFlags.Skybox;
		tegakiCamera.Render();
		tegakiCamera.clearFlags = CameraClearFlags.Depth;
		
		m_bOffScreenLock	= false;
	}

	//-------------------------------------------------------------------

	public void	onReconStart( GameObject sender ) {

		Debug.Log("onReconStart()");

		if ( dbgLabel != null )
			dbgLabel.text = "-- 認識中 --";

		// Passes onReconEnd by name as the method that receives the result string.
		handReconManager.recognizeStart(false, gameObject, "onReconEnd");

	}

	public void onReconEnd(string result) {

		Debug.Log("onReconEnd() " + result);

		if ( dbgLabel != null )
		{
			// A null result shows the not-recognised text; any other string, even an empty one, is
			// shown as is.
			if ( result == null )
				dbgLabel.text = "-- 認識結果が得られませんでした --";
			else
				dbgLabel.text = result;
		}

	}

	public void	onReconClear( GameObject sender ) {

		Debug.Log("onReconClear()");
		OffScreen_Clear();

		handReconManager.clear();
		if (dbgLabel != null) {
			dbgLabel.text = "-----";
		}
	}
}
