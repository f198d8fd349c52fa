/*
 * Keeps a text log of debug messages in debug builds. Create adds one GameObject carrying this
 * component; Awake destroys it in non-debug builds or when an instance already exists, otherwise
 * keeps it across scene loads. Start clears the log and turns on recording and forwarding, so Log
 * calls before then are dropped.
 */
using UnityEngine;

public class TADebug : MonoBehaviour 
{
	private static TADebug instance;
	
	/**
	 * GUI描画イベント
	 */
	private static event guiDrawDelegate s_GuiDrawEvent;
	
	// プロトタイプ宣言
	public delegate void guiDrawDelegate(ref Rect pos);
	
	private static 	guiDrawDelegate 	s_GuiDrawDelgate;
	private static 	string 				s_Log = null;
	private static 	bool 				s_bLogging = false;
	/// <summary>
	/// Set by LogOpen and LogClose; Start resets it to false.
	/// </summary>
	private static 	bool 				s_bVisible = false;
	private static 	bool 				s_bStdOutput = false;
	
	// 生成
	public static void Create ()
	{
		if(instance != null) {
			return;
		}
		new UnityEngine.GameObject("TADebug", new System.Type[]{typeof(TADebug)} );
	}
	
	// DebugBuildじゃない場合
	void Awake ()
	{
		if( !Debug.isDebugBuild )
		{
			Destroy(gameObject);
			return;
		}
		
		// 管理下の群れじゃなかったら
		if(instance != null) {
			Destroy(gameObject);
			return;
		}

		// 管理下に入ったるん
		DontDestroyOnLoad( gameObject );
		instance = this;
	}
	
	void Start () 
	{
		LogClear();
		
		// ゲーム動作中にトグル
		s_bVisible	= false;
		
		// ログ記録
		s_bLogging	= true;
		
		// TADebug.Log を Debug.Log に転送
		s_bStdOutput = true;
	}
	
	// 更新
	void Update () 
	{
	}
	
	/**
	* ログのクリア
	*/
	public static void LogClear ()
	{
		s_Log = string.Empty;
	}
	
	/**
	 * ログを追加
	 */
	public static void Log ( string tag, string msg ) 
	{
		if( s_bLogging )
		{
			// Each entry reads [D]:tag:msg and a newline; only msg goes to Debug.Log.
			s_Log += "[D]:"+tag+":"+msg+"\n";
			
			if(s_bStdOutput)
			{
				Debug.Log(msg);
			}
		}
	}
	
	public static void LogError ( string tag, string msg ) 
	{
		// Errors are recorded even while logging is off.
		s_Log += "[E]:"+tag+":"+msg+"\n";
		Debug.LogError(msg);
	}
	
	// 表示
	public static void LogOpen(){ s_bVisible = true; }
	public static void LogClose(){ s_bVisible = false; }
	
	/*
	 * デリゲート追加
	 */
	public static void GUIDrawDelegateAppend( guiDrawDelegate del )
	{
		s_GuiDrawEvent += del;
	}
	
	/*
	 * デリゲート削除
	 */
	public static void GUIDrawDelegateRemove( guiDrawDelegate del )
	{
		s_GuiDrawEvent -= del;
	}
}
