/*
 * Runs scene changes for the game through one persistent GameObject whose state is held in
 * statics. Create must run first: Awake, triggered by AddComponent, builds the scene stack and the
 * additive queue, and SceneLoad goes through the instance. A main load runs as a coroutine that
 * waits for the loading screen to fade, then hands the scene name to AsyncSceneLoader. Additive
 * loads are queued and started one at a time from Update, only while no main or additive load is
 * running. ScenePush, ScenePop and SceneMove keep a stack of scenes to return to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GameSystem : def {
    public delegate void OnSceneLoadComplete();
    public delegate void OnSceneAdditiveComplete(int p_nRemainSceneLoad);

    public def.Scene initScene;
    /// <summary>
    /// True while a main load or any queued additive load is outstanding; it is cleared only when a
    /// main load ends with an empty queue or when the last queued additive load ends.
    /// </summary>
    static bool m_bLoading;
    static bool m_bMainSceneLoading;
    static bool m_bAdditiveSceneLoading;
    /// <summary>
    /// Latest progress from whichever loader is running; it is reset to 0 when an additive load
    /// starts.
    /// </summary>
    static float m_fProgress;
    /// <summary>
    /// Scenes to return to, boxed as objects; a capacity of 8 is only the starting size.
    /// </summary>
    static Stack m_SceneStack;
    static def.Scene m_CurrentSceneNo;
    static OnSceneLoadComplete     m_OnSceneLoadComplete;

    public static def.Scene currentSceneNo { get { return m_CurrentSceneNo; } set { m_CurrentSceneNo = value; } }
    
    static string[] c_Progress = new string[]{ ".", "..", "...", "....", "....."};

		
	/// <summary>
	/// A queued additive load: the scene and the callback to run once it has loaded.
	/// </summary>
	private struct stSceneLoadQue{
        public def.Scene				m_SceneNo;
        public OnSceneAdditiveComplete	m_OnSceneAdditiveComple;
	};
	
    static GameSystem s_Instance;
	
    static List<stSceneLoadQue>		m_SceneAdditiveQue;

    //-------------------------------------------------------------------
    // 
    //-------------------------------------------------------------------
    public static void Create(){
        Create(def.Scene.NULL);
    }

    public static void Create(def.Scene p_InitScene)
    {
        // A second Create does nothing; if an object named GameSystem already exists, none is made
        // and s_Instance stays null.
        if (s_Instance != null)
        {
            return;
        }
        if (GameObject.Find("GameSystem") == null)
        {
            GameObject gameSystemObj = new GameObject("GameSystem");
            s_Instance = gameSystemObj.AddComponent<GameSystem>();
            s_Instance.initScene = p_InitScene;
            m_CurrentSceneNo = p_InitScene;
        }
    }


    
    //-------------------------------------------------------------------
    // 
    //-------------------------------------------------------------------
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
		
        m_SceneStack = new Stack(8);
        m_SceneAdditiveQue = new List<stSceneLoadQue>();
        m_bLoading = false;
        m_bMainSceneLoading = false;
        m_bAdditiveSceneLoading = false;
        m_fProgress = 0;
    }

    
    //-------------------------------------------------------------------
    // 
    //-------------------------------------------------------------------
    void Start()
    {
    }
    
    //-------------------------------------------------------------------
    // 
    //-------------------------------------------------------------------
    void Update ()
    {
		//******** 追加シーンを直列ロードする ******** 
		if( (m_bMainSceneLoading == true) ||
        	(m_bAdditiveSceneLoading == true) ){
			// Loads run one at a time: nothing new starts while a main or additive load is in
			// progress.
			return;
		}
		
        lock (m_SceneAdditiveQue) {
            if(m_SceneAdditiveQue.Count > 0){
                m_fProgress           = 0;
                m_bAdditiveSceneLoading = true;
                // The head stays in the queue until its load completes and is removed in the
                // callback; the busy flag set above keeps Update from starting it twice.
                stSceneLoadQue que = m_SceneAdditiveQue[0];

                AsyncSceneLoader.Create(
                    c_SceneFileName[(int)que.m_SceneNo],  //シーン指定
                    true,
                    delegate( float progress )
                    {
                        m_fProgress	= progress;
                        // AsyncSceneLoader reports 1.0 from its OnDestroy, so this branch runs
                        // once per load.
                        if( progress >= 1 ){
                            Debug.Log("onCompleted");
                            lock (m_SceneAdditiveQue) {
                                m_SceneAdditiveQue.RemoveAt(0);
                            }
                            if( que.m_OnSceneAdditiveComple != null ){
                                // Passes the count left after removal: with two queued, the first
                                // completion passes 1 and the second passes 0.
                                que.m_OnSceneAdditiveComple( m_SceneAdditiveQue.Count );
                            }
                            
                            m_bAdditiveSceneLoading = false;
                            if( m_SceneAdditiveQue.Count == 0 ){
				                m_bLoading 		    = false;
					            Debug.Log("onCompleted All");
                            }
                        }
                    }
                );
            }
        }

		// A frame that starts an additive load skips the per-scene processing.
		if( m_bAdditiveSceneLoading == true ) return;		//ここで負けたら終わり.
		
		//******** シーン処理 ******** 
        UpdateProcess();        
    }


    //-------------------------------------------------------------------
    //
    //-------------------------------------------------------------------
    void UpdateProcess()
    {
        switch (m_CurrentSceneNo)
        {
            case def.Scene.BOOT:
                break;
            case def.Scene.TITLE:
                break;
            case def.Scene.SELECT:
                break;
            case def.Scene.PLAY:
                break;
        }
    }
   

	//-------------------------------------------------------------------
	// 
	//-------------------------------------------------------------------
	void OnGUI () {
	}
	
   //-------------------------------------------------------------------
    // Sceneの表示
    // この関数はメインスレッドのクローチンなのでが下手するとかなり重い
    //-------------------------------------------------------------------
    public static void SceneLoad(def.Scene sceneNo)
    {
        SceneLoad(sceneNo, null);
    }

    //-------------------------------------------------------------------
    // Sceneの表示
    // この関数はメインスレッドのクローチンなのでが下手するとかなり重い
    //-------------------------------------------------------------------
    public static void SceneLoad(def.Scene sceneNo, OnSceneLoadComplete onComplete)
    {
        // Needs Create to have run, since s_Instance is read here.
        s_Instance.SceneLoadStart(sceneNo, onComplete);
    }

    public void SceneLoadStart(def.Scene sceneNo, OnSceneLoadComplete onComplete){
        StartCoroutine(s_Instance.SceneLoad_Exec(sceneNo, onComplete));
    }

    public IEnumerator SceneLoad_Exec(def.Scene sceneNo, OnSceneLoadComplete onComplete)
    {
        //フェードが解除されるまで待つ
        Loading.Active();
        // Checks once per frame until the loading screen reports that it has faded.
        while(!Loading.isFaded())
            yield return 0;

        m_CurrentSceneNo = sceneNo;
        m_bMainSceneLoading = true;
        m_OnSceneLoadComplete = onComplete;
        
        // Unused assets are released before the load and again once it completes.
        Resources.UnloadUnusedAssets();

        AsyncSceneLoader.Create(
            c_SceneFileName[(int)sceneNo],  //シーン指定
            false,
            delegate( float progress )
            {
                m_fProgress			= progress;
                if( progress >= 1 ){
                    
                    //一応アンロードしておく jg456 WebGL 対策
                    Resources.UnloadUnusedAssets();
                    
                    // The caller's callback runs while m_bMainSceneLoading is still true, so any
                    // additive loads it queues start only from an Update after this block.
                    if( m_OnSceneLoadComplete != null ){
                        m_OnSceneLoadComplete();
                    }
                    if (m_SceneAdditiveQue.Count == 0){
                        m_bLoading 	= false;
                    }
                    
                    m_bMainSceneLoading = false;

                    Loading.Deactive();
                    Debug.Log("SceneLoad onCompleted (" + c_SceneFileName[(int)sceneNo] + ")");
                }
            }
        );

        // The loader begins loading only in its own Start, after this method returns, so the
        // completion callback cannot run before this line sets the flag.
        m_bLoading 	= true;
    }

    //-------------------------------------------------------------------
    // Scene スタック
    //-------------------------------------------------------------------
    public static void ScenePush(def.Scene sceneNo, OnSceneLoadComplete onComplete)
    {
        // The scene being left is pushed, so a later ScenePop loads it again.
        m_SceneStack.Push(m_CurrentSceneNo);
        SceneLoad(sceneNo, onComplete);
    }

    //-------------------------------------------------------------------
    // Scene ポーズ
    //-------------------------------------------------------------------
    public static bool ScenePop(OnSceneLoadComplete onComplete)
    {
        // Returns false and loads nothing when there is no scene to return to.
        if (m_SceneStack.Count == 0) {
            return false;
        }
        def.Scene prevScenNo = (def.Scene)m_SceneStack.Pop();
        SceneLoad(prevScenNo, onComplete);

        return true;
    }

    //-------------------------------------------------------------------
    // Scene移動
    //-------------------------------------------------------------------
    public static void SceneMove(def.Scene sceneNo, OnSceneLoadComplete onComplete)
    {
        // Example: with BOOT, TITLE and SELECT pushed in that order, SceneMove(TITLE) pops SELECT
        // and then TITLE, leaving BOOT, and then loads TITLE.
        if (m_SceneStack.Contains(sceneNo)){
            // Pops until sceneNo itself is removed; a scene not on the stack leaves it as it is.
            while((int)m_SceneStack.Pop() != (int)sceneNo) {}
        }
        SceneLoad(sceneNo, onComplete);
    }

    //-------------------------------------------------------------------
    // 追加でシーンロード(MainSceneは変わらない)
    //-------------------------------------------------------------------
    public static void SceneLoadAdditive(def.Scene sceneNo, OnSceneAdditiveComplete onComplete)
    {
        // Only queues the scene; Update starts it once no other load is running.
        lock (m_SceneAdditiveQue){
            stSceneLoadQue que;
            que.m_SceneNo		= sceneNo;
            que.m_OnSceneAdditiveComple	= onComplete;
            m_SceneAdditiveQue.Add(que);
            m_bLoading			= true;
        }
    }
}
