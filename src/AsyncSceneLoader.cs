/*
 * Loads one scene asynchronously through a temporary GameObject that reports progress each frame
 * and destroys itself once the load is done. Create only stores the settings, and Start, which
 * runs after Create returns, begins the load. Completion is reported as 1.0 from OnDestroy, not
 * from Update.
 */
using UnityEngine;

public class AsyncSceneLoader : MonoBehaviour {
	public delegate void onProgress(float progress);

	static public void Create(string sceneName, bool isAdditive, onProgress _onProgress)
    {
        Debug.Log("AsyncSceneLoader Create(" + sceneName + ")");
		Application.backgroundLoadingPriority = ThreadPriority.High;
		
		GameObject obj = new GameObject("AsyncSceneLoader:" + sceneName);
		AsyncSceneLoader com = obj.AddComponent<AsyncSceneLoader>();
		com.m_onProgress = _onProgress;
		com.m_SceneName = sceneName;
		com.m_bAdditive = isAdditive;
	}

	onProgress m_onProgress;
	string m_SceneName;
	AsyncOperation m_AO;
	bool m_bAdditive;

    void Start()
    {
        Debug.Log("AsyncSceneLoader Start() "+m_SceneName);
        // With no scene name, m_AO stays null, so nothing is loaded and no progress or completion
        // is ever reported.
        if (m_SceneName == null) { 
            Debug.LogError("AsyncSceneLoader Start() Error");
            return; 
        }
        if (m_bAdditive){
            m_AO = Application.LoadLevelAdditiveAsync(m_SceneName);
        }
        else{
            m_AO = Application.LoadLevelAsync(m_SceneName);
        }
	}
	
	void Update(){
        if (m_AO == null) return;
		if( m_AO.isDone || m_AO.progress >= 1){
            Debug.Log("AsyncSceneLoader Update() Done");
            Destroy(gameObject);
		}else if (m_onProgress != null) {
			m_onProgress(m_AO.progress);
        }
    }

    void OnDestroy()
    {
        Debug.Log("AsyncSceneLoader OnDestroy()");
        // Completion is reported here, however the object comes to be destroyed, and only for a
        // load that was started.
        if (m_AO == null) return;
		m_AO = null;

        if (m_onProgress != null){ 
			GameObject script = GameObject.Find(m_SceneName);
			if (script != null) Debug.Log("Script = "+script.name);
			m_onProgress(1.0f); 
		}
	}
}
