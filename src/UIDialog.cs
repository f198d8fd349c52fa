/*
 * Builds a modal dialog from a prefab. Awake finds its child parts by name, and Initialize fills
 * in the title, message and button layout. Open and Close slide a "Scroll" child with iTween while
 * tweening the alpha of a "Fade" sprite. Status moves Closed, Opening, Opened, Closing, Closed;
 * Open acts only from Closed and Close only from Opened. Button handlers report the push to the
 * delegate, then close, and dialogs set up by Create are destroyed once closed.
 */
using UnityEngine;

public class UIDialog : MonoBehaviour{
	/// <summary>
	/// Receives Opened and Closed when the tweens finish, plus the three push statuses; Opening and
	/// Closing are not reported.
	/// </summary>
	public delegate void OnStatusChanged( UIDialog sender, eStatus p_Status );

	public enum eStatus{
		// 内部状態
		Opening,
		Opened,
		Closing,
		Closed,
		// 操作行動
		OKDidPush,
		CancelDidPush,
		OtherDidPush
	};
	
	public enum eType{
		Alert,	// OKのみ
		YesNo,	// OKとキャンセル
		Custom	// OKボタンとOtherボタン
	}
	/* ------------------- */
	// 内部ステータス
	eStatus m_Status = eStatus.Closed;
	// ローカル移動用のスクロールオブジェクト
	GameObject	m_Scroll = null;
	/// <summary>
	/// Resting local position of Scroll, taken in Awake; both slide tweens are offset from it.
	/// </summary>
	Vector3	m_OrgPos;
	
	UISprite	m_FadeColorSet = null;

	UISprite	m_TitleBgSprite = null;
	UILabel		m_TitleLabel = null;

	UISprite	m_MessageBgSprite = null;
	UILabel		m_MessageLabel = null;

	// OKボタン
	GameObject	m_OKButton = null;
	UISprite	m_OKButtonSprite = null;
	UILabel		m_OKButtonLabel = null;
	// Cancelボタン
	GameObject	m_CancelButton = null;
	UISprite	m_CancelButtonSprite = null;
	UILabel		m_CancelButtonLabel = null;
	// カスタムボタン
	GameObject	m_OtherButton;
	UISprite	m_OtherButtonSprite = null;
	UILabel		m_OtherButtonLabel = null;

	// 閉じる時に自動的に削除するか
	bool		m_bDestroyAtClose;

	/// <summary>
	/// Only one callback is kept; Create, Initialize and the del setter replace it.
	/// </summary>
	OnStatusChanged	m_Delegate;

	public OnStatusChanged	del{
		get{ return m_Delegate; }
		set{ m_Delegate = value; }
	}

	/* ------------------- */
	public static UIDialog Create( UIPanel p_ParentPanel, float p_Z, string p_PrefabName, eType p_Type, string p_Title, string p_Message, OnStatusChanged p_Delegate = null ){
		// Loads the prefab by name from the GUI resource group.
		GameObject prefab = ResourceManager.PrefabLoad(p_PrefabName, ResourceManager.eGroup.GUI );
		return Create( p_ParentPanel, p_Z, prefab, p_Type, p_Title, p_Message, p_Delegate );
	}

	public static UIDialog Create( UIPanel p_ParentPanel, float p_Z, GameObject p_Prefab, eType p_Type, string p_Title, string p_Message, OnStatusChanged p_Delegate = null ){
		GameObject obj = (GameObject)GameObject.Instantiate(p_Prefab);
		if( p_ParentPanel != null ){
			// Parent and layer are only set when a panel is given; otherwise the instance stays at
			// the scene root.
			GameUtils.AttachChild( p_ParentPanel.gameObject, obj );
		}
		obj.transform.localPosition = new Vector3(0.0f,0.0f,p_Z);
		var dlg = obj.GetComponent<UIDialog>();
		if( dlg == null ){
			// Initialize needs the child references Awake collects, so the component must exist
			// before it is called.
			dlg = obj.AddComponent<UIDialog>();
		}
		if( p_ParentPanel != null ){
			GameUtils.LayerSet(obj, p_ParentPanel.gameObject.layer );
		}

		dlg.Initialize( p_Type, p_Title, p_Message, p_Delegate );
		return dlg;
	}

	void Initialize( eType p_Type, string p_Title, string p_Message, OnStatusChanged p_Delegate ){
		m_Delegate = p_Delegate;

		// 表示する文字列を設定
		if( m_TitleBgSprite != null && m_TitleLabel != null ){
			// A null title hides both the label and its background; an empty string still shows
			// them.
			if( p_Title == null ){
				m_TitleLabel.enabled = false;
				m_TitleBgSprite.enabled = false;
			}else{
				// The label's transform scale is saved and restored around the text change, so
				// setting text cannot change it.
				Vector3 scale = m_TitleLabel.gameObject.transform.localScale;
				m_TitleLabel.text = p_Title;
				m_TitleLabel.gameObject.transform.localScale = scale;
			}
		}
		if( m_MessageLabel != null ){
			if( p_Message == null ){
				// A null message is shown as empty text.
				p_Message = string.Empty;
			}
			Vector3 scale = m_MessageLabel.gameObject.transform.localScale;
			m_MessageLabel.text = p_Message;
			m_MessageLabel.gameObject.transform.localScale = scale;
		}

		switch( p_Type ){
		// Alert hides Cancel and Other and centres OK at x = 0. YesNo only disables Other's sprite
		// and label, leaving its GameObject active. Custom leaves every button as it is.
		case eType.Alert:
			if( m_CancelButton != null ){
				m_CancelButton.SetActive( false );
			}
			if( m_OtherButton != null ){
				m_OtherButton.SetActive( false );
			}
			if( m_OKButton != null ){
				Vector3 pos =  m_OKButton.transform.localPosition;
				pos.x = 0.0f;
				m_OKButton.transform.localPosition = pos;
			}
			break;
		case eType.YesNo:
			if( m_OtherButtonLabel != null ){
				m_OtherButtonLabel.enabled = false;
			}
			if( m_OtherButtonSprite != null ){
				m_OtherButtonSprite.enabled = false;
			}
			break;
		case eType.Custom:
			break;
		}
		// Every dialog set up here is destroyed in onClosed.
		m_bDestroyAtClose = true;
	}

	/// <summary>
	/// Needs a MessageLabel child, and returns this for chaining, e.g.
	/// Create(...).SetMessageFont(f).Open().
	/// </summary>
	public UIDialog SetMessageFont( UIFont font ){
		m_MessageLabel.font = font;
		m_MessageLabel.MakePixelPerfect();
		return this;
	}

	public UIDialog Open(){
		if(m_Status == eStatus.Closed){
			gameObject.SetActive(true);
			// Fades toward alpha 0.8 over 0.5 s while the Scroll slides in.
			TweenAlpha.Begin( m_FadeColorSet.gameObject, 0.5f, 0.8f );
			Vector3 pos = m_OrgPos;
			// MoveFrom starts one Screen.height above m_OrgPos in local y and eases back to it;
			// with height 768 and a resting y of 0, it starts at y 768.
			pos.y += Screen.height;
			m_Status = eStatus.Opening;
			iTween.MoveFrom(
				m_Scroll,
				iTween.Hash(
					"position", pos,
					"islocal", true,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutCubic,
					"looptype", iTween.LoopType.none,
					"oncomplete", "onOpened",
					"oncompletetarget", gameObject
				));
		}
		return this;
	}

	/// <summary>
	/// Called by iTween when the open slide ends.
	/// </summary>
	void	onOpened(){
		m_Status = eStatus.Opened;
		if( m_Delegate != null ){
			m_Delegate.Invoke( this, m_Status );
		}
	}
	
	public void Close(){
		if( m_Status == eStatus.Opened ){
			// Mirrors Open: fades to 0 and slides back up one screen height with ease-in.
			TweenAlpha.Begin( m_FadeColorSet.gameObject, 0.5f, 0.0f );
			Vector3 pos = m_OrgPos;
			pos.y += Screen.height;
			m_Status = eStatus.Closing;
			iTween.MoveTo(
				m_Scroll,
				iTween.Hash(
					"position", pos,
					"islocal", true,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeInCubic,
					"looptype", iTween.LoopType.none,
					"oncomplete", "onClosed",
					"oncompletetarget", gameObject
				));
		}
	}

	/// <summary>
	/// Called by iTween when the close slide ends. The delegate runs before Destroy, so it still
	/// gets a usable reference.
	/// </summary>
	void	onClosed(){
		m_Status = eStatus.Closed;
		gameObject.SetActive(false);
		if( m_Delegate != null ){
			m_Delegate.Invoke( this, m_Status );
		}
		if( m_bDestroyAtClose ){
			Destroy(gameObject);
		}
	}

	/* ------------------- */
	void	Awake(){
		GameObject obj;
		Transform t;

		// スクロールオブジェクトを基準にとる
		t = GameUtils.FindTransform("Scroll", gameObject.transform );
		if( t != null ){
			m_Scroll = t.gameObject;
			m_OrgPos = m_Scroll.transform.localPosition;
		}
		// フェード用のスプライト
		t = GameUtils.FindTransform("Fade", gameObject.transform );
		if( t != null ){
			m_FadeColorSet = t.gameObject.GetComponent<UISprite>();
			// Starts fully clear, so Open's alpha tween fades in from transparent.
			m_FadeColorSet.color = Color.clear;
		}
		// OKボタン
		t = GameUtils.FindTransform("OKButton", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_OKButton = obj;
			// Takes the first sprite and label found under the button.
			m_OKButtonSprite = obj.GetComponentInChildren<UISprite>();
			m_OKButtonLabel = obj.GetComponentInChildren<UILabel>();
		}
		// キャンセルボタン
		t = GameUtils.FindTransform("CancelButton", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_CancelButton = obj;
			m_CancelButtonSprite = obj.GetComponentInChildren<UISprite>();
			m_CancelButtonLabel = obj.GetComponentInChildren<UILabel>();
		}
		// その他ボタン
		t = GameUtils.FindTransform("OtherButton", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_OtherButton = obj;
			m_OtherButtonSprite = obj.GetComponentInChildren<UISprite>();
			m_OtherButtonLabel = obj.GetComponentInChildren<UILabel>();
		}
		// メッセージ文章
		t = GameUtils.FindTransform("MessageLabel", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_MessageLabel = obj.GetComponent<UILabel>();
		}
		// タイトル
		t = GameUtils.FindTransform("TitleLabel", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_TitleLabel = obj.GetComponent<UILabel>();
		}
		// タイトル背景
		t = GameUtils.FindTransform("TitleBg", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_TitleBgSprite = obj.GetComponent<UISprite>();
		}
		// メッセージ背景
		t = GameUtils.FindTransform("MessageBg", gameObject.transform );
		if( t != null ){
			obj = t.gameObject;
		}else{
			obj = null;
		}
		if( obj != null ){
			m_MessageBgSprite = obj.GetComponent<UISprite>();
		}

		// オープンイベントをコレが親ならば、開くけど。。。
		gameObject.SetActive(false);
		m_Status = eStatus.Closed;
	}
	
	void	Start(){
		Vector3 screenSize = new Vector3(Screen.width,Screen.height,1.0f);
		BoxCollider bc = GetComponent<BoxCollider>();
		if( bc != null ){
			GameObject rootObj = gameObject.transform.root.gameObject;
			UIRoot root = rootObj.GetComponent<UIRoot>();
			if( root != null ){
				// Converts the screen width to UI units at the root's activeHeight and adds a 32
				// margin; 1920x1080 with activeHeight 720 gives 1312 x 752.
				screenSize = new Vector3(Screen.width*root.activeHeight/Screen.height + 32,root.activeHeight + 32, 1.0f);
				bc.size = screenSize;
			}
		}
		if( m_FadeColorSet != null ){
			// The fade sprite takes the same size. Without a BoxCollider or UIRoot it uses the raw
			// pixel size.
			m_FadeColorSet.transform.localScale = screenSize;
		}
	}
	
	/* ------------------- */
	void	Update () {
	}
	
	/* ------------------- */
	void	onOKButtonDidPush(){
		Debug.Log("onOKButtonDidPush");
		// Only an open dialog takes a push, as only an open dialog can be closed.
		if( m_Status != eStatus.Opened ){
			return;
		}
		if( m_Delegate != null ){
			// The delegate hears the push while status is still Opened, before the close slide
			// starts.
			m_Delegate(this, eStatus.OKDidPush );
		}
		Close();
	}
	
	/* ------------------- */
	void	onCancelButtonDidPush(){
		Debug.Log("onCancelButtonDidPush");
		// Same guard as OK: pushes are ignored unless the dialog is open.
		if( m_Status != eStatus.Opened ){
			return;
		}
		if( m_Delegate != null ){
			m_Delegate(this, eStatus.CancelDidPush );
		}
		Close();
	}
	
	/* ------------------- */
	void	onOtherButtonDidPush(){
		Debug.Log("onOtherButtonDidPush");
		if( m_Status != eStatus.Opened ){
			return;
		}
		if( m_Delegate != null ){
			m_Delegate(this, eStatus.OtherDidPush );
		}
		Close();
	}
}
