/*
 * Keeps one persistent manager that drives a Java plugin object on Android, passing touch
 * coordinates, filters and bounding boxes to it and passing its recognition strings on to a chosen
 * GameObject method. CreateManager instantiates the prefab and stores the caller's delegate. Start
 * then runs Init_Exec, which fetches the Java instance, calls onCreate and onResume, and polls
 * until onInitialized receives "true". Until then, touch and recognizeStart calls are dropped.
 * recognizeStart records a receiver, and onRecognize or onRecognizeError sends the result to it
 * through SendMessage.
 */
using UnityEngine;
using System.Collections;

public class HandReconManager : MonoBehaviour
{
	private const string cHendReconPluginClass = "jp.co.tryants.unity.plugin.HandReconPlugin";

	/// <summary>
	/// Set on the first CreateManager call and returned by every later call.
	/// </summary>
	private static HandReconManager s_Instance;

	/// <summary>
	/// Set to true only in onInitialized on a "true" result. It gates the touch and recognizeStart
	/// calls and ends both polling loops.
	/// </summary>
	private bool	m_bInit;
	private bool	m_bNeedCandidates;

	/// <summary>
	/// Receiver of recognition results. It is replaced on each recognizeStart and is null when the
	/// one-argument overload was used, so results are then only logged.
	/// </summary>
	GameObject		m_Target;
	string			m_Method;

	public delegate void OnCreated();
	/// <summary>
	/// Held for the first creator only. Init_Exec calls it once initialization succeeds.
	/// </summary>
	OnCreated		m_OnCreated;
	

#region Native Plugin Interface
	/// <summary>
	/// Assigned in Init_Exec and released in OnDestroy, so it is still null during the first frame
	/// after Start.
	/// </summary>
	private AndroidJavaObject	m_HandReconObject = null;
#endregion
#region HandRecon
	public static HandReconManager CreateManager(OnCreated p_Delegate)
	{
		Debug.Log("HandReconManager::CreateManager()");

		// 既にシーン上に生成されているかチェック
		if (null != s_Instance)
		{
			// The callback is put off by one frame so it runs after the caller has received the
			// returned instance, and until the plugin is ready; Init_Exec calls the first caller's.
			s_Instance.StartCoroutine("OnAlreadyCreated", p_Delegate);
			return	s_Instance;
		}
	
		// 生成されていないので、新たにゲームオブジェクトを作り、それを Manager とする
		GameObject	Prefab	= ResourceManager.PrefabLoadAndInstantiate(
									GameDefinitions.c_PrefabPath + "HandReconManager",		// prefabのpath
									ResourceManager.eGroup.GUI,					// key
									Vector3.zero );
		Prefab.name	= "HandReconManager";
		// Keeps the manager and its Java object alive across scene loads, so s_Instance stays
		// valid.
		DontDestroyOnLoad(Prefab);
		HandReconManager		Mgr	= Prefab.GetComponent<HandReconManager>();


		// 同時に初期化作業
		Mgr.m_OnCreated	= p_Delegate;
		s_Instance			= Mgr;
	
		Debug.Log("HandReconManager::CreateManager() End");

		return Mgr;
	}

	// フレーム待ちして、初期化済だったら、通知
	IEnumerator OnAlreadyCreated(OnCreated p_Delegate)
	{
		yield return 0;
		// If the plugin never reports "true", this loop never ends and the delegate is never
		// called.
		while( !m_bInit )
			yield return 0;
		if( null != p_Delegate )
			p_Delegate();
	}

	void Awake()
	{
		Debug.Log("HandReconManager::Awake()..");

		m_HandReconObject = null;
	}

	// Use this for initialization
	void Start ()
	{
		m_bInit		= false;
		StartCoroutine("Init_Exec");
	}

	void OnDestroy()
	{
		if(m_HandReconObject != null)
		{
			m_HandReconObject.Dispose();
			m_HandReconObject = null;
		}
	}

	IEnumerator Init_Exec()
	{
		Debug.Log("HandReconManager::Start()");
		
		yield return 0;

		// AndroidJavaObjectの初期化
		Debug.Log("jp.co.tryants.unity.plugin.HandReconPlugin Init");
		AndroidJavaClass cHandReconClass = new AndroidJavaClass( cHendReconPluginClass );

		Debug.Log("HandReconManager::Start() A");
		m_HandReconObject = cHandReconClass.CallStatic<AndroidJavaObject>("instance");
		// Only the class handle is released, and the instance it returned stays in
		// m_HandReconObject.
		cHandReconClass.Dispose();
		Debug.Log("HandReconManager::Start() B m_HandReconObject="+m_HandReconObject);
							  
		// onCreate and then onResume are called on the instance, in that order.
		m_HandReconObject.Call("onCreate");
		Debug.Log("HandReconManager::Start() C");
		m_HandReconObject.Call("onResume");
		
		// Readiness arrives later through onInitialized. Any result other than "true" leaves
		// m_bInit false, so this loop keeps polling.
		Debug.Log("HandReconManager::Start() Waiting Initializing");

		// すぐInitializeされないので、Initializeされるまで待つ
		while( !m_bInit )
		{
			yield return 0;
		}
		
		Debug.Log("HandReconManager::Start() Initialized");
		// ライブラリへの値のセットが完了したので、通知
		if( null != m_OnCreated )
			m_OnCreated();
		
		
		Debug.Log("HandReconManager::Start() End");
	}

	void onInitialized(string result)
	{
		Debug.Log("onInitialized " + result);		// For Debug
		// The comparison is exact and case-sensitive, so a result such as "True" is treated as an
		// error.
		if( result.Equals("true") )
		{
			// ライブラリへの値のセットが完了後にtrueを返すので、ここで初期化完了とする
			m_bInit	= true;
		}
		else
		{
			Debug.LogError("HandRecon Init Error ");
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void	touchStart( float x, float y )
	{
		// Calls made before initialization finishes are silently ignored.
		if( !m_bInit )	return;
		m_HandReconObject.Call("touchStart", new object[] { x, y } );
	}
	
	public void	touchMove( float x, float y )
	{
		if( !m_bInit )	return;
		m_HandReconObject.Call("touchMove", new object[] { x, y } );
	}
	
	public void	touchEnd()
	{
		if( !m_bInit )	return;
		m_HandReconObject.Call("touchEnd", new object[] {} );
	}
	
	public void	setCategoryFilter(
			bool	checkHiragana,
			bool	checkKatakana,
			bool	checkAlphabet,
			bool	checkJis1Kanji,
			bool	checkJis2Kanji,
			bool	checkNumeric,
			bool	checkSymbol,
			bool	checkGreek,
			bool	checkPunctuation
	 )
	{
		// The values are passed by position, so this order must match the Java method's parameter
		// order.
		m_HandReconObject.Call("setCategoryFilter",
			new object[] {
				checkHiragana,
				checkKatakana,
				checkAlphabet,
				checkJis1Kanji,
				checkJis2Kanji,
				checkNumeric,
				checkSymbol,
				checkGreek,
				checkPunctuation
			}
		);
	}

	public void	resolutionSet( float width, float height )
	{
		m_HandReconObject.Call("resolutionSet", new object[] { width, height } );
	}
	
	public void
	clearBoundingBox()
	{
		m_HandReconObject.Call("clearBoundingBox", new object[] {} );
	}
	
	public void	addBoundingBox(
		int		x,
		int		y,
		int		width,
		int		height
	 )
	{
		m_HandReconObject.Call("addBoundingBox",
			new object[] {
				x,
				y,
				width,
				height
			}
		);
	}
	
	public void	recognizeStart( bool needCandidates )
	{
		// With a null target and method, results reach onRecognize but are not forwarded.
		recognizeStart( needCandidates, null, null );
	}
	
	public void recognizeStart( bool needCandidates, GameObject target, string method )
	{
		if( !m_bInit )	return;
		Debug.Log("recognizeStart " + needCandidates);		// For Debug

		// Overwrites the earlier receiver, so only the latest caller gets the result.
		m_Target		= target;
		m_Method		= method;
		m_bNeedCandidates	= needCandidates;
		m_HandReconObject.Call("recognizeStart", new object[] { needCandidates } );
	}
	
	void	onRecognizeError( string error )
	{
		Debug.LogError("onRecognizeError " + error);		// For Debug
		// Errors are reported as an empty string, the same argument an empty result would produce.
		if( null != m_Target  &&  null != m_Method )
			m_Target.SendMessage( m_Method, "" );
	}
	
	void	onRecognize( string result )
	{
		Debug.Log("onRecognize " + result);		// For Debug
		// SendMessage calls the named method on every component of the target.
		if( null != m_Target  &&  null != m_Method )
			m_Target.SendMessage( m_Method, result );
		
	}
	
	public void	clear()
	{
		Debug.Log("clear() " + m_HandReconObject);
		m_HandReconObject.Call("clear", new object[] {} );
	}
#endregion
}
