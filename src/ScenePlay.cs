/*
 * Runs one handwriting drill scene in Unity. It walks through the static character list one
 * question at a time. For each question it loads a sample LWF animation, lays out the copybook
 * glyphs and input frames, and passes the frames to TegakiManager2 as bounding boxes. After that
 * it waits for recognition, scores the result, and plays success or miss feedback. Update is a
 * state machine: the callbacks and coroutines only write m_StateNext or m_nSubState, and Update
 * applies those changes on its next pass. The static properties, usually filled through ParamSet,
 * must be set before the scene starts, because Awake and Start read them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using LWF;

public class ScenePlay : MonoBehaviour
{
    //---------------------------------------------------------------------
    // ローカル定数宣言
    //---------------------------------------------------------------------
    enum eState {
        /// <summary>
        /// None is only the starting value: Start sets m_StateNext to Init, so the first Update
        /// moves straight into Init.
        /// </summary>
        None,
		Init,
		Appear,
		Write,
        Judge,
        Success,
        Miss,
		End,
        ReWrite
    }

    static string eTAG = "ScenePlay"; 			// for TADebug.Log		

	// InputFrameのScaling値
	static float c_InputFrameScaling		= 1.25f;
	/// <summary>
	/// Scale factors for the focused character: the input frame grows by 1.25 and is shrunk back by
	/// the same factor when focus leaves it. The copybook glyph grows by 1.5, and the drawn strokes
	/// are scaled back by 1/1.5.
	/// </summary>
	static float c_InputCopybookScaling		= 1.5f;
	/// <summary>
	/// Row 0 is the large layout and row 1 the small layout. Column 0 is the vertical position
	/// factor and column 1 the scale factor.
	/// </summary>
	float[,] c_LWFPos = new float[2,2] {
		{ 1.0f, 1.0f },
		{ 0.56f, 0.5f }
	};

	// 文字数ごとの線の太さ倍率
	static float[] c_LineWidthPerCharNum = new float[] {
		1.0f, 1.0f, 1.0f, 0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f, 0.65f, 0.625f, 0.6f
	};

    //---------------------------------------------------------------------
    // パブリック変数宣言
    //---------------------------------------------------------------------
	static string s_CurrentDrillProperty = null;
	/// <summary>
	/// Key into Config under bModeCleared for this drill's clear progress; while it is null,
	/// Success and End record nothing.
	/// </summary>
	public static string currentDrillProperty {
		get {
			return s_CurrentDrillProperty;
		}
		set {
			s_CurrentDrillProperty = value;
		}
	}


	static int s_ModeTableNo = 0;
	public static int modeTableNo {
		get {
			return s_ModeTableNo;
		}
		set {
			s_ModeTableNo = value;
		}
	}

	static def.eMode		s_Mode							= def.eMode.AlphabetL;
	public static def.eMode mode {
		get {
			return s_Mode;
		}
		set {
			s_Mode = value;
		}
	}
	
	static  def.eSubMode		s_SubMode						= def.eSubMode.Word;
	public  static def.eSubMode subMode {
		get {
			return s_SubMode;
		}
		set {
			s_SubMode = value;
		}
	}

    static bool                 s_bCopybookMode                 = false;
    public static bool          copybookMode                    { 
        get {
            return s_bCopybookMode; 
        }
        set { 
            s_bCopybookMode = value; 
        }
    }

	/// <summary>
	/// These statics outlive the scene object, so the values set before a scene load are the ones
	/// Awake and Start read.
	/// </summary>
	static List<string>			s_CharList						= new List<string>();
	public static List<string> charList {
		get {
			return s_CharList;
		}
		set {
			s_CharList = value;
		}
	}

	// ステート
	eState		m_State;
	/// <summary>
	/// Callbacks write only m_StateNext. Update copies it into m_State and zeroes the state time,
	/// frame count and sub-state, so every state begins at sub-state 0.
	/// </summary>
	eState		m_StateNext;
	float		m_StateTime;
	int			m_nStateFrame;
	int			m_nSubState;

	/// <summary>
	/// Gates the home dialog and the scoring request, and drives the uiPanel fade in Update.
	/// </summary>
	bool		m_bEnableUI;
	float		m_fUIAlpha;

/////////////////////////////////////////////
/// NGUI
///
    public UICamera         uiCamera;
    public UIPanel			bgPanel			= null;
	public UIPanel			uiPanel			= null;				// mode選択後
	public UIPanel			senseiPanel		= null;
	public TegakiManager2	tegakiManager	= null;
	public DrawVectorLine	drawPath		= null;
	public GameObject		saitenButton	= null;

    public GameObject       rotButton       = null;

    public UISprite         homeTypeButton = null;
	public GameObject	    hintButton		= null;
	
	public GameObject		mojiTemplate	= null;
    
	public Material			mojiMaterial	= null;
	public Material			mojiInputBgMaterial = null;

    public Vector3          m_InputFrameOffset  = new Vector3();
    public Vector3          m_InputFrameScale   = new Vector3();

	SenseiComp			senseiComp		= null;
	SenseiNG			senseiNG		= null;

	// 出題番号
	int			m_nQNo			= -1;
	int			m_nQNum			= 0;					// ASCII 52, 数字 10 , 和字 50

	string		m_TargetString	= null;
	char		m_TargetChar	= '\0';

    // お手本Flash
	LWFSampleObject				m_LWF		= null;
	/// <summary>
	/// Screen-space rectangle of the small sample animation, used for tap hits in Write; only
	/// LWF_ToSmall sets it.
	/// </summary>
	Rect						m_LWFRect;


	int							m_nLineWidth = 0;	
	
	// 認識結果
	string						m_ReconResult			= null;
	/// <summary>
	/// Index into m_InputFrameTexture of the focused frame; -1 means no frame is focused yet, which
	/// makes InputFrame_Focus reset every frame.
	/// </summary>
	int							m_nCurrentCharIndex		= 0;
	/// <summary>
	/// Position of the target character inside the word, set only in One mode with copybook mode
	/// and EveryChar recognition; otherwise -1.
	/// </summary>
	int							m_nCurrentCharIndexInStr= 0;
	
	// 音声ファイル名
	string						m_VoiceFile				= null;

	string						m_AlertPositiveButtonLabel;
	/// <summary>
	/// Set for the whole of PlayVoice_Exec so that taps during playback do not restart the voice.
	/// </summary>
	bool						m_bPlayingVoice;

	GameObject					m_StringPanel;
	/// <summary>
	/// m_CopybookTexture has one entry per character of the word. The input-frame lists hold only
	/// hint characters, in the same order as tegakiManager.boundingBoxes.
	/// </summary>
	List<UITexture>				m_CopybookTexture;
	List<UITexture>				m_InputFrameTexture;
	List<Vector3>				m_InputFramePosOrg;
	List<Vector3>				m_InputFrameScaleOrg;
	List<float>					m_CopybookTextureAlpha;

	//--------------------------------------------------------------------
	public static void ParamSet(def.eMode p_Mode, int p_ModeTableNo, List<string> p_CharList)
	{
		// The list is kept by reference, so lowercasing for AlphabetS changes the caller's list in
		// place.
		s_Mode			= p_Mode;
		s_ModeTableNo	= p_ModeTableNo;
		s_CharList		= p_CharList;
		if (p_Mode == def.eMode.AlphabetS) {
			for (int i = 0; i < s_CharList.Count; i++) {
				s_CharList[i] = s_CharList[i].ToLower();
			}
		}
	}

	//--------------------------------------------------------------------
	void Awake()
	{
		Debug.Log("ScenePlay::Awake()");
		def.CommonInit(def.Scene.PLAY);

        // Awake runs before Start, so the manager gets the mode and callbacks before its
        // initialization is polled in the Init state.
        tegakiManager.mode      = s_Mode;
        tegakiManager.subMode   = s_SubMode;
        // Pen mode recognizes each character as it is written (EveryChar); without pen mode the
        // whole input is scored at once when the scoring button is pressed (AllChar).
        tegakiManager.reconMode = Config.BoolGet(Config.eProperty.bPenMode) ? (TegakiManager2.eReconMode.EveryChar) : (TegakiManager2.eReconMode.AllChar);
        tegakiManager.onCreated = new TegakiManager2.OnCreated(onTegakiManagerCreated);
        tegakiManager.onRecognized = new TegakiManager2.OnRecognized(onTegakiManagerRecognized);
        tegakiManager.onRecognizedSingle = new TegakiManager2.OnRecognizedSingle(onTegakiManagerRecognizedSingle);
        tegakiManager.onRecognizeError = new TegakiManager2.OnRecognizeError(onTegakiManagerRecognizError);
        tegakiManager.onTouch = new TegakiManager2.OnTouch(onTegakiManagerTouch);
		saitenButton.SetActive(false);
        rotButton.SetActive(!Config.BoolGet(Config.eProperty.bDisableRotate));
        // Home Button 切り替え
        switch (s_Mode)
        {
            case def.eMode.Hiragana:    homeTypeButton.spriteName = "mj_bt_home_1"; break;
            case def.eMode.Katakana:    homeTypeButton.spriteName = "mj_bt_home_2"; break;
            case def.eMode.AlphabetL:   homeTypeButton.spriteName = "mj_bt_home_3"; break;
            case def.eMode.AlphabetS:   homeTypeButton.spriteName = "mj_bt_home_4"; break;
            default: homeTypeButton.spriteName = "mj_bt_home_1"; break;
        }

		HintButton_Disable();

		m_bEnableUI = false;
		m_fUIAlpha = 0.0f;

		TADebug.Log(eTAG, "Awake() End");
	}

	/// <summary>
	/// 判定
	/// </summary>
	bool Judge(string p_Str)
	{
		// Null or empty recognition output always counts as a miss.
		if (p_Str == null || p_Str.Length == 0) {
			return false;
		}
		p_Str = p_Str.Trim();
		TADebug.Log(eTAG, "Result =" + p_Str + "," + m_TargetString + "," + m_TargetChar + " , " + s_SubMode.ToString());

		// Word mode needs the whole string to match. One mode accepts either its first character
		// matching the target char or the whole string matching the target string. For example,
		// with target "cat" and char 'c', a result of "c" passes in One mode but fails in Word
		// mode.
		if ((s_SubMode == def.eSubMode.Word && SameCharTable.isSame(p_Str, m_TargetString)) ||
			(s_SubMode == def.eSubMode.One && SameCharTable.isSame(p_Str[0], m_TargetChar)) ||
			(s_SubMode == def.eSubMode.One && SameCharTable.isSame(p_Str, m_TargetString))) {
			TADebug.Log(eTAG, "SEIKAI");
			return true;
		}
		TADebug.Log(eTAG, "NO GOOD");
		return false;
	}

	//--------------------------------------------------------------------
	void Start()
	{
		TADebug.Log(eTAG, "Start()");

		// With no list supplied, the scene falls back to four capital letters in AlphabetL mode.
		if (s_CharList.Count == 0){
			s_Mode = def.eMode.AlphabetL;
			s_CharList.Add("Z");
			s_CharList.Add("W");
			s_CharList.Add("V");
			s_CharList.Add("Y");
		}
		TADebug.Log(eTAG, "Start() A");
	    m_State = eState.None;
	    m_StateNext = eState.Init;
	    m_StateTime = 0.0f;
		m_nStateFrame = 0;
	    m_nSubState = 0;
		
	    m_bEnableUI = false;

		m_nQNo						= -1;
		// Question count equals list length; MakingQuestion ends the drill once the index reaches
		// it.
		m_nQNum						= s_CharList.Count;
	    m_ReconResult				= null;
		m_VoiceFile					= null;
		
		// SenseiCompを取得
        {
            // Both feedback characters are created once per scene under senseiPanel at z -2 and
            // reused for every question.
            GameObject kSensei = ResourceManager.PrefabLoadAndInstantiate(def.c_PrefabPath + "SenseiComp",ResourceManager.eGroup.GUI, Vector3.zero);
            GameObject kSenseiNG = ResourceManager.PrefabLoadAndInstantiate(def.c_PrefabPath + "SenseiNG",ResourceManager.eGroup.GUI, Vector3.zero);

            GameUtils.AttachChild(senseiPanel.gameObject, kSensei);
            GameUtils.AttachChild(senseiPanel.gameObject, kSenseiNG);

            kSensei.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
            kSenseiNG.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);

            senseiComp = kSensei.GetComponent<SenseiComp>();
            senseiNG = kSenseiNG.GetComponent<SenseiNG>();
        }

		if (drawPath != null) {
			// Line width is scaled from a 768-pixel-high reference, e.g. lineWidth 10 on a
			// 1536-pixel-high screen gives 20; LoadQuestion_Exec then scales this base by word
			// length.
			m_nLineWidth = (int)((Screen.height / 768.0f) * drawPath.lineWidth);
		}

		TADebug.Log(eTAG, "Start() End");
	}

    //---------------------------------------------------------------------
    void Update()
    {
	    // State time and frame count accumulate here and are zeroed whenever a new state is
	    // entered.
	    m_StateTime += Time.deltaTime;
		m_nStateFrame ++;
		bool stateChanged;
	    // When a state sets stateChanged, the loop runs again in the same frame so the new state
	    // starts without a one-frame gap. Only Init, the end of Appear and ReWrite set it; other
	    // changes take effect on the next frame.
	    do {
	        stateChanged = false;
	        // ステートが更新された？
	        if(m_StateNext != m_State) {
	            m_State = m_StateNext;
	            m_StateTime = 0.0f;
				m_nStateFrame = 0;
	            m_nSubState = 0;
	        }
			
			//---------------------------------------------------------------------
	        // 初期化
	        if(m_State == eState.Init) {
				// Stays in Init until the handwriting manager reports it is ready.
				if (tegakiManager.initialized) {
					m_StateNext = eState.Appear;
	                stateChanged = true;
				}
			}
	        // 出題エフェクト
	        if(m_State == eState.Appear) {
	            if(m_nSubState == 0) {
					
					InputDisable();
					// MakingQuestion returns true when no questions remain. Otherwise sub-state 1
					// waits for the sample animation to finish, and onLWFAppealEnd then requests
					// Write.
					if (MakingQuestion()) {
						m_StateNext = eState.End;
	                    stateChanged = true;						
					} else {
	                	m_nSubState = 1;
					}
	        	}
	    	}

			if(m_State == eState.Write) {
	            if(m_nSubState == 0) {
					// One-time setup on entering Write: fresh stroke group, strokes visible,
					// voice, input enabled and the recognizer cleared.
					drawPath.RemoveAll ();
					drawPath.Group_Create ();
					DrawPathEnable ();
					PlayVoice();
					
					InputEnable();
					tegakiManager.Reset();
					tegakiManager.enable	= true;
					if (tegakiManager.reconMode != TegakiManager2.eReconMode.EveryChar) {
						saitenButton.SetActive (true);
					}
					m_nSubState = 1;
	        	}
				// Every frame in Write, a new touch or mouse press inside the small animation's
				// rectangle bounces the animation and replays the voice.
				Vector2 kScrSize	= GameUtils.ScreenSize ();
				bool bIsHitLWF		= false;
				if (Input.touchCount > 0) {
					Touch touch		= Input.GetTouch(0); 
					Vector2 stPos = touch.position;
					// In reverse mode the screen is rotated, so the point is mirrored on both axes
					// before the hit test.
					if (ReverseMode.isReverse) {
						stPos.x = kScrSize.x - stPos.x;
						stPos.y = kScrSize.y - stPos.y;
					}

					// Only the touch's first frame, as the mouse reacts only on its press.
					if (touch.phase == TouchPhase.Began && m_LWFRect.Contains (stPos)) {
						bIsHitLWF = true;
					}
				} else if (Input.GetMouseButtonDown (0)) {
					Vector3 kMousePos = Input.mousePosition;
					if (ReverseMode.isReverse) {
						kMousePos.x = kScrSize.x - kMousePos.x;
						kMousePos.y = kScrSize.y - kMousePos.y;
					}

					if (m_LWFRect.Contains (kMousePos)) {
						bIsHitLWF = true;
					}
				}
				if (bIsHitLWF) {
					m_LWF.BoundAnimation ();
					PlayVoice();
				}
	    	}

	        // お手本
	        if(m_State == eState.ReWrite) {
				// Re-arms input after a recognition error without clearing strokes, then jumps
				// into Write at sub-state 1 so Write's clearing setup is skipped.
				DrawPathEnable ();
				PlayVoice();

				InputEnable();
				tegakiManager.Reset();
				tegakiManager.enable	= true;
				HintButton_Watch_Start(def.c_HintTime);
				if (tegakiManager.reconMode != TegakiManager2.eReconMode.EveryChar) {
					saitenButton.SetActive (true);
				}
				m_State = m_StateNext = eState.Write;
				m_nSubState = 1;
	            stateChanged = true;
	        }
			
	        // 判定
			if(m_State == eState.Judge) {
	            // Sub-state 0 locks input and starts recognition.
	            if(m_nSubState == 0) {
	                m_nSubState = 1;
					tegakiManager.enable	= false;
					if (tegakiManager.reconMode != TegakiManager2.eReconMode.EveryChar) {
						saitenButton.SetActive (false);
					}
					tegakiManager.ReconStart ();
				}
	            // Sub-state 1 waits; onTegakiManagerRecognized stores the result and sets
	            // sub-state 2.
	            if(m_nSubState == 1) {
				}
	            if(m_nSubState == 2) {
					// Sub-state 2 keeps requesting Success or Miss each pass until Update applies
					// the change.
					if (Judge(m_ReconResult)) {
						m_StateNext = eState.Success;
					} else {
						m_StateNext = eState.Miss;
					}
				}
			}

			// 全問
			if(m_State == eState.Success) {
				if(m_nSubState == 0) {
					// A clear step of 0 is raised to 1 on the first correct answer; higher values
					// are left for End to manage.
					if(s_CurrentDrillProperty != null)
					{
						int iChallengeStep = Config.IntGet( Config.eProperty.bModeCleared, s_CurrentDrillProperty );
						if(iChallengeStep == 0)
						{
							iChallengeStep = 1;
							Config.Set( Config.eProperty.bModeCleared, s_CurrentDrillProperty, iChallengeStep );
							Config.Flush();	
						}
					}
 					// Timed sequence measured from entering Success. At 1.5 s the path group is
 					// rebuilt and the animation grows. The loop part then plays, the animation
 					// fades from 4 s to 5 s, and at 5 s the BGM stops.
 					DrawPathDisable();
					m_nSubState = 10;
				}else
				if(m_nSubState == 10)
				{
					if(1.5f <= m_StateTime )
					{
						SoundHelper.SePlayOneShot("SE001_take2_a");
 
						// 線を消してパス再取得
						drawPath.RemoveAll ();
						drawPath.Group_Create ();	
						
						InputDisable();
						LWF_ToLarge();
						m_nSubState = 11;
					}
						
				}else if(m_nSubState == 11)
				{
					m_LWF.PlayLoopPart();
					m_nSubState = 20;
				}else
				if(m_nSubState == 20)
				{
					if(4.0f <= m_StateTime )
					{
						// Alpha falls linearly over one second: at 4.5 s it is 0.5, and from 5 s
						// it is clamped to 0.
						float fAlpha = 1.0f - (m_StateTime - 4.0f);
						if(fAlpha < 0.0f) fAlpha = 0.0f;
						m_LWF.SetAlpha(fAlpha);
					}

					if(5.0f <= m_StateTime )
					{
						SoundHelper.BgmStop();
						m_nSubState = 30;
					}
				}else
				if(m_nSubState == 30)
				{
					m_nSubState = 31;
				}else if(m_nSubState == 31 && 2.0f <= m_StateTime ){
					m_StateNext = eState.Appear;
				}
			}

			// ハズレ
			if(m_State == eState.Miss) {
				if(m_nSubState == 0) {
					if (s_SubMode == def.eSubMode.Word) {
						SoundHelper.SePlayOneShot("SE003_take02_01");
					}
					SoundHelper.SePlayOneShot("jg030");
					
					DrawPathDisable();

					// The callback runs when the feedback animation ends: it restarts the hint
					// timer and returns to Write, which then clears the strokes in its sub-state
					// 0.
					senseiNG.Appeal(delegate() {
						
						HintButton_Watch_Start(def.c_HintTime);

						m_StateNext = eState.Write;
					});
					
					m_nSubState = 1;
				}
			}
			
			// チェンジ
			if(m_State == eState.End) {
				if(m_nSubState == 0) {
					if(s_CurrentDrillProperty != null)
					{
						//クリア状態を記録
						int iChallengeStep = Config.IntGet( Config.eProperty.bModeCleared, s_CurrentDrillProperty );
						// The step is capped at 2, so 0 becomes 1, 1 becomes 2 and 2 stays 2.
						iChallengeStep ++;
						if(iChallengeStep > 2) iChallengeStep = 2;
						Config.Set( Config.eProperty.bModeCleared, s_CurrentDrillProperty, iChallengeStep );
						Config.Flush();	
					}
 
					SoundHelper.SePlayOneShot("jg016");

					// When the appeal ends, the callback may show the review prompt. It then
					// zeroes the state time and sets sub-state 2, which pops the scene 2 s later.
					// Sub-state 1 does nothing until then.
					senseiComp.Appeal(delegate() {
						bool a_bReviewed = Config.BoolGet(Config.eProperty.bUserReviewed);
						// The reviewed flag is saved before the alert opens, so the prompt appears
						// at most once whatever the user picks.
						if(!a_bReviewed){
							Config.Set(Config.eProperty.bUserReviewed, true);
							Config.Flush();
							
							string title        = ResourceManager.StringGet("DLG_REVIEW_TITLE_ANDROID");
							string message      = ResourceManager.StringGet("DLG_REVIEW_MESSAGE_ANDROID");
							string positiveBtn  = ResourceManager.StringGet("DLG_REVIEW_POSTIVE_ANDROID");
							string negativeBtn  = ResourceManager.StringGet("DLG_REVIEW_NEGATIVE_ANDROID");
							m_AlertPositiveButtonLabel = positiveBtn;
							EtceteraAndroidManager.alertButtonClickedEvent += onAlertButtonClicked;
							EtceteraAndroidManager.alertCancelledEvent += onAlertCancelled;
							EtceteraAndroid.showAlert(title, message, positiveBtn, negativeBtn);
						}
                        m_StateTime = 0.0f;
                        m_nSubState = 2;
					});
					
					m_nSubState = 1;                    
				}else
                if(m_nSubState == 2)
				{
                    if(2.0f <= m_StateTime)
                    {
			            GameSystem.ScenePop(null);					
                    }
                }
	    	}

			// The UI fades in by 0.05 per loop pass, taking 20 passes from 0 to 1, and drops to 0
			// at once when disabled.
			if (m_bEnableUI) {
				m_fUIAlpha += 0.05f;
				if (m_fUIAlpha > 1.0f) {
					m_fUIAlpha = 1.0f;
				}
			} else {
				m_fUIAlpha = 0.0f;
			}
			uiPanel.alpha = m_fUIAlpha;
			
		} while(stateChanged);
	}

	/// <summary>
	/// 線の表示イネーブル
	/// </summary>
	void DrawPathEnable()
	{
		drawPath.drawEnable = true;
	}
	
	/// <summary>
	/// 線の表示ディスエーブル
	/// </summary>
	void DrawPathDisable()
	{
		drawPath.drawEnable = false;
	}

	/// <summary>
	/// ロード終了時のコールバック.
	/// </summary>
	void onLoaded (LWFSampleObject sender) {
		TADebug.Log(eTAG, "onLoaded");

	}
	
	/// <summary>
	/// アニメーション終了時のコールバック.
	/// </summary>
	void onLWFAppealEnd (LWFSampleObject sender) {
		
		TADebug.Log(eTAG, "onAppealEnd");
		LWF_ToSmall();
		
		m_StateNext = eState.Write;
	}
	
	/// <summary>
	/// 画面タッチ時のコールバック.
	/// </summary>
	void onLWFScreenTouched (LWFSampleObject sender) {
	}
	
	void onTegakiManagerCreated () {
		
	}
	void onTegakiManagerTouch(int p_nTouchStatus, Vector2 p_MousePos) {
		TADebug.Log(eTAG, "onTegakiManagerTouch " + p_nTouchStatus);

		// Strokes are drawn from the manager's own touch stream, so the drawing matches what is
		// recognized.
		drawPath.UpdateManualy(p_nTouchStatus, p_MousePos);
		// A status of -1 restarts the hint timer; any other status hides the hint button and stops
		// its timer.
		if (p_nTouchStatus == -1) {
			HintButton_Watch_Start(def.c_HintTime);
		} else {
			HintButton_Disable();
		}
	}
	void onTegakiManagerRecognized(string p_Str) {

		TADebug.Log(eTAG, "onTegakiManagerRecognized");
		m_ReconResult = p_Str;
		// In EveryChar mode the per-character callback has already checked each letter, so the
		// full result goes straight to Success without Judge; otherwise Judge's sub-state 2 scores
		// it.
		if (tegakiManager.reconMode == TegakiManager2.eReconMode.EveryChar) {
			m_StateNext = eState.Success;
		} else {
			m_nSubState = 2;
		}
		HintButton_Disable();
	}

	void onTegakiManagerRecognizedSingle(int p_nIndex, char p_Ch){
		// Runs as a coroutine so the feedback can pause between steps without blocking Update.
		StartCoroutine(Seikai1Moji_Exec(p_nIndex, p_Ch));

	}
	IEnumerator Seikai1Moji_Exec(int p_nIndex, char p_Ch)
	{
		HintButton_Disable();
        string	a_VoiceFileName = CharTable.VoiceNameGet( p_Ch );            

		// The accepted strokes are committed to their group and a new group is opened for the next
		// character, so a later clear removes only the new strokes.
		drawPath.AppendCurrentGroup();
		drawPath.Group_Create();	
		DrawPathDisable();

		InputFrame_Flash ();
		SoundHelper.SePlayOneShot ("SE001");

		// The flash lasts 0.5 s and reads m_nCurrentCharIndex as it runs. Focus moves only after
		// both 0.5 s waits, so the flash always finishes on the correct frame.
		yield return new WaitForSeconds(0.5f);
		
		SoundHelper.SePlayOneShot(a_VoiceFileName);
		yield return new WaitForSeconds(0.5f);
		
		InputFrame_Focus(p_nIndex + 1);
		
		tegakiManager.Reset();
		DrawPathEnable();
	}
	
	void onTegakiManagerRecognizError(string p_ErrorMessage) {
		TADebug.Log(eTAG, "onTegakiManagerRecognizError " + p_ErrorMessage);
		// Any recognition error sends the scene through ReWrite back to writing.
		m_StateNext = eState.ReWrite;
	}
	private void onHomeDidPush(GameObject sender)
	{
		TADebug.Log(eTAG, "onHomeDidPush");
		// Ignored while input is disabled; the scene leaves only after the dialog's OK.
		if (m_bEnableUI) {
			UIDialog kDialog = UIDialog.Create(uiPanel, -10.0f, def.c_PrefabPath + "DialogYesNo",
				UIDialog.eType.YesNo,
				ResourceManager.StringGet ("DLG_TITLE_KAKUNIN"),
				ResourceManager.StringGet ("DLG_MSG_END_CONFIRM"),
				delegate(UIDialog p_Sender, UIDialog.eStatus p_Status) {
				
				if (p_Status == UIDialog.eStatus.OKDidPush) {
					GameSystem.ScenePop (null);
				}
			});
			kDialog.Open ();
		}
	}

	private void onReconStart(GameObject sender)
	{
		TADebug.Log(eTAG, "onReconStart");
		// In EveryChar mode characters are scored as they are written, so the button does nothing.
		if (tegakiManager.reconMode == TegakiManager2.eReconMode.EveryChar) {
			return;
		}

		if (m_bEnableUI) {
			m_StateNext = eState.Judge;
		}
	}
	
	// 
	public void onReconClear(GameObject sender)
	{
		// Only the current stroke group is removed; groups already accepted by earlier characters
		// stay drawn.
		tegakiManager.Reset();
		drawPath.RemoveCurrentGroup();
		drawPath.Group_Create();
	}

	public void onRotButtonDidPush(GameObject sender)
	{
		// Frames and bounding boxes depend on screen orientation, so the current strokes and focus
		// are reset after a flip.
		ReverseMode.isReverse = !ReverseMode.isReverse;

		ResetQuestion();
	}

	
	//---------------------------------------------------------------------
	// 音声をプレイする
	void PlayVoice()
	{
		// Kanji mode has no voice; LoadQuestion_Exec also leaves its voice key null.
		if (s_Mode == def.eMode.Kanji) {
			return;
		}
		
		// A request while a voice is already playing is dropped rather than restarted.
		if(m_VoiceFile != null && false == m_bPlayingVoice)
		{
			StopCoroutine("PlayVoice_Exec");
			StartCoroutine("PlayVoice_Exec");
		}
	}

	// 音声をプレイする実処理
	IEnumerator PlayVoice_Exec()
	{
		m_bPlayingVoice = true;
		
		// For alphabet One mode the traced letter is read first, then the word. For other modes
		// the word is read, and in One mode a further sound and the traced character follow.
		if (s_Mode == def.eMode.AlphabetL || s_Mode == def.eMode.AlphabetS) {
			if (s_SubMode != def.eSubMode.One) {
				float fDuration = SoundHelper.SePlayOneShot( m_VoiceFile );
				yield return new WaitForSeconds(fDuration);
				yield return new WaitForSeconds(0.25f);
			} else {
				// なぞる文字を読み上げてから単語の読み上げ
				string	a_Voice = CharTable.VoiceNameGet( tegakiManager.targetChar );
				float fDuration = SoundHelper.SePlayOneShot( a_Voice );

				yield return new WaitForSeconds(fDuration);
				yield return new WaitForSeconds(0.5f);

				fDuration = SoundHelper.SePlayOneShot( m_VoiceFile );
				yield return new WaitForSeconds(fDuration);

				yield return new WaitForSeconds(0.25f);
			}
			
		} else {
			// 単語の音
			float fDuration = SoundHelper.SePlayOneShot( m_VoiceFile );
			yield return new WaitForSeconds(fDuration);
			if (s_SubMode == def.eSubMode.One) {
				yield return new WaitForSeconds(0.25f);
			
				// RBるちゅのおと
				SoundHelper.SePlayOneShot("jta25");
				yield return new WaitForSeconds(0.50f);
			
				// じぶんがなぞったもじ
				string	a_Voice = CharTable.VoiceNameGet( tegakiManager.targetChar );
				SoundHelper.SePlayOneShot(a_Voice);
				yield return new WaitForSeconds(0.5f);
			}
		}
		
		m_bPlayingVoice = false;
	}

	/// <summary>
	/// UI Disable
	/// </summary>
	//---------------------------------------------------------------------
	void InputDisable()
	{
		m_bEnableUI				= false;
	}

	/// <summary>
	/// UI Enable
	/// </summary>
	//---------------------------------------------------------------------
	void InputEnable()
	{
		m_bEnableUI				= true;
	}
	
	/// <summary>
	/// 問題作成
	/// </summary>
	bool MakingQuestion()
	{
		TADebug.Log(eTAG, "MakingQuestion " + m_nQNo + " /  " + m_nQNum);
		// m_nQNo starts at -1, so the first call loads index 0. With 4 characters, the fifth call
		// finds 4 >= 4 and ends the drill.
		m_nQNo ++;
		if (m_nQNo >= m_nQNum) {
			TADebug.Log(eTAG, "MakingQuestion MAX");
			return true;
		}
		string a_Ch		= s_CharList[m_nQNo];
		
		Resources.UnloadUnusedAssets ();

		tegakiManager.ResetAll();
		drawPath.RemoveAll();
		drawPath.Group_Create();

		// Stopping first makes sure only one load coroutine runs, so an older one cannot overwrite
		// the new question.
		StopCoroutine ("LoadQuestion_Exec");
		StartCoroutine ("LoadQuestion_Exec", a_Ch);

		return false;
	}

	void ResetQuestion() {
		TADebug.Log(eTAG, "ResetQuestion " + m_nQNo + " /  " + m_nQNum);
		tegakiManager.ResetAll();
		drawPath.RemoveAll();
		drawPath.Group_Create();
		
		// Setting the index to -1 makes InputFrame_Focus reset every frame before focusing the
		// first one.
		if (tegakiManager.reconMode == TegakiManager2.eReconMode.EveryChar) {
			m_nCurrentCharIndex		 = -1;
			InputFrame_Focus (0);
		}
		
		HintButton_Watch_Start(def.c_HintTimeAtFirst);
	}

	/// <summary>
	/// 問題作成実処理
	/// </summary>
	IEnumerator LoadQuestion_Exec(string a_Ch)
	{
		TADebug.Log (eTAG, "LoadQuestion_Exec");

		// The old animation is destroyed through its parent object, and the LWF cache and unused
		// assets are released before the next load.
		if (m_LWF != null) {
			TADebug.Log (eTAG, "LoadQuestion_Exec A");
			// FlashがNULLでなければ削除する
			GameObject.Destroy(m_LWF.transform.parent.gameObject);
			m_LWF			 = null;
		}

		LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadAll();
		Resources.UnloadUnusedAssets();
		yield return 0;

		string a_LWFName;
		// A single character is looked up in the character table; a longer entry is looked up by
		// its spelling.
		if (a_Ch.Length == 1) {
			a_LWFName		= CharTable.FlashNameGet( a_Ch[0] );
		} else {
			a_LWFName		= FlashTable.FindLWFBySpell(a_Ch);
		}
		Dictionary<string, string> a_FlashInfo = FlashTable.InfoGet(a_LWFName);

		// Scale is the smaller of the width and height ratios against a 720x480 base. On 1024x768,
		// 1.422 beats 1.6, so the animation is placed at (512, -384) with scale 1.422.
		float	scx	= Screen.width / 720.0f;
		float	scy	= Screen.height / 480.0f;

		if(scx > scy)
		{
			scx = scy;
		}

		scx *= c_LWFPos[0, 1];
		
		Vector3 scale = new Vector3(scx, scx, 1);

		m_LWF = LWFSampleObject.Create(
			a_LWFName,
			new Vector3(Screen.width / 2, -Screen.height / 2 * c_LWFPos[0, 0], 0),
			scale,
			null,
			false
			);
		bool	a_bFlashLoading	= true;
		// Auto update stays off until onLoaded fires, and the coroutine polls the flag once per
		// frame until then.
		m_LWF.SetAutoUpdate(false);
		m_LWF.onAppealEnd = onLWFAppealEnd;
		m_LWF.onScreenTouched = onLWFScreenTouched;
		// ロードが終わるまで待つ
		m_LWF.onLoaded = delegate(LWFSampleObject sender) {
			m_LWF.SetAutoUpdate(true);
			a_bFlashLoading = false;
		};
		while (a_bFlashLoading) {
			yield return 0;
		}
		
		// Per-question defaults: large alphabet moves the frame down by 6, and small alphabet
		// stretches the focused frame by 1.1 vertically.
		m_InputFrameOffset = Vector3.zero;
		m_InputFrameScale = Vector3.one;
		
		string a_Key		= null;
		string a_VoiceKey	= null;
		switch(s_Mode)
		{
        case def.eMode.Hiragana:
                a_Key = "HIRA";
                a_VoiceKey = "JP_VOICE";
			break;
		case def.eMode.Katakana:
			a_Key = "KATA";
			a_VoiceKey = "JP_VOICE";
			break;
		case def.eMode.AlphabetL:
			a_Key = "EN";
			a_VoiceKey = "EN_VOICE";
			m_InputFrameOffset.y = -6f;
			break;
		case def.eMode.AlphabetS:
			a_Key = "EN";
			a_VoiceKey = "EN_VOICE";
			m_InputFrameScale.y = 1.1f;
			break;
		// Kanji reads the HIRA entry and has no voice key, so m_VoiceFile keeps its earlier value;
		// PlayVoice returns for Kanji before it is read.
		case def.eMode.Kanji:
			a_Key = "HIRA";
                a_VoiceKey = null;
                break;
		}
		if (a_Key != null)
		{			
			// The target string comes from the animation's info entry for this mode, while the
			// target char is the first character of the list entry.
			string a_String		= a_FlashInfo[a_Key];
			if (s_Mode == def.eMode.AlphabetS) {
				a_String = a_String.ToLower ();
			}
			m_TargetString = a_String;
			m_TargetChar = a_Ch[0];
			tegakiManager.targetString = m_TargetString;
			tegakiManager.targetChar = m_TargetChar;

			if (a_VoiceKey != null)
			{
				m_VoiceFile			= a_FlashInfo[a_VoiceKey];
			}
			
			TADebug.Log (eTAG, "LoadQuestion_Exec E");

			SampleStringSet (a_Ch[0], a_String);
			
			// EveryChar focuses the first input frame, which also starts the hint timer; other
			// modes start the hint timer directly.
			if (tegakiManager.reconMode == TegakiManager2.eReconMode.EveryChar) {
				m_nCurrentCharIndex		 = -1;
				InputFrame_Focus (0);
			} else {
				HintButton_Watch_Start(def.c_HintTimeAtFirst);
			}
			
			if (drawPath != null) {
				// The table is indexed by the target string's length, e.g. 4 characters give 0.95
				// times the base width.
				drawPath.lineWidth = (int)((float)m_nLineWidth * c_LineWidthPerCharNum[m_TargetString.Length]);
			}
		}
		TADebug.Log(eTAG, "LoadQuestion_Exec End");
	}
	
	void LWF_ToSmall()
	{
		// Row 1 of c_LWFPos is used for the small layout, and the move and scale tweens take 1
		// second.
		int		layoutRow	= 1;
		float	c_fToTime	= 1.0f;
		
		float	scx	= Screen.width / 720.0f;
		float	scy	= Screen.height / 480.0f;
		
		if(scx > scy)
		{
			scx = scy;
		}
		
		// The small layout uses row 1 of c_LWFPos (0.5 scale, times 1.2 here), and the position
		// factor is 0.56.
		scx *= c_LWFPos[layoutRow, 1] * 1.2f;
		
		
		Vector3 scale = new Vector3(scx, scx, 1);
		Vector3 pos = new Vector3(Screen.width / 2, -Screen.height / 2 * c_LWFPos[layoutRow, 0], 0);

		// The tap rectangle assumes a 400x200 animation at the new scale. On 1024x768 the scale is
		// 0.853, giving a 341x171 rectangle centred at (512, 553).
		float	fLWFWidth = 400.0f * scx;
		float	fLWFHeight = 200.0f * scx;
		
		float	fLWFOX = Screen.width / 2;
		// The centre sits at 1 - 0.56/2 = 0.72 of the screen height, measured from the bottom as
		// Input positions are.
		float	fLWFOY = Screen.height * (1.0f - (c_LWFPos[layoutRow, 0] / 2.0f));

		m_LWFRect = new Rect(
			fLWFOX - (fLWFWidth / 2),
			fLWFOY - (fLWFHeight / 2),
			fLWFWidth,
			fLWFHeight
			);
		
		// Only the root object is tweened; the tap rectangle above is already final before the
		// tween ends.
		iTween.MoveTo(m_LWF.rootObject, pos, c_fToTime);
		iTween.ScaleTo(m_LWF.rootObject, scale, c_fToTime);	
	}
	void LWF_ToLarge()
	{
		int layoutRow = 0;
		
		float	scx = Screen.width / 720.0f;
		float	scy = Screen.height / 480.0f;
		
		if(scx > scy)
		{
			scx = scy;
		}
		
		scx *= c_LWFPos[layoutRow, 1];
		
		Vector3 scale = new Vector3(scx, scx, 1);
		Vector3 pos = new Vector3(Screen.width / 2, -Screen.height / 2 * c_LWFPos[layoutRow, 0], 0);
		
		// Returns to the row 0 layout over 2 seconds; m_LWFRect is left as LWF_ToSmall set it.
		iTween.MoveTo(m_LWF.rootObject, pos, 2.0f);
		iTween.ScaleTo(m_LWF.rootObject, scale, 2.0f);	
		
	}
	
	void SampleStringSet(char p_TargetChar, string p_Str)
	{
		TADebug.Log (eTAG, "SampleStringSet");
		// Each question rebuilds the panel, so glyphs and frames from the previous word are
		// removed first.
		if(m_StringPanel != null)
		{
			Destroy(m_StringPanel);
			
			Resources.UnloadUnusedAssets();
		}

		TADebug.Log (eTAG, "SampleStringSet A");
	
		int	n_Len = p_Str.Length;
	
		m_StringPanel = new GameObject("StringPanel");
		
		GameUtils.AttachChild(uiPanel.gameObject, m_StringPanel);
		
		m_StringPanel.transform.localPosition = new Vector3(0, -140.0f, -1.0f);

		Vector3	pos = new Vector3();
		
		// Width is the screen aspect relative to 4:3, so a 4:3 screen gets 940 units for the whole
		// word.
		float width = (float)Screen.width * 768.0f / ((float)Screen.height * 1024);
		float fMojiWidth	= width * 940.0f;			// 940ピクセル想定;
		
		
		// Per-character width is capped at 240. Five characters on 4:3 get 188 each, centred at
		// -376, -188, 0, 188 and 376.
		float fCharWidth = fMojiWidth / (float) n_Len;
		if (fCharWidth > 240) {
			fCharWidth = 240;
		}
		pos.x = -((fCharWidth * n_Len) * 0.5f) + (fCharWidth * 0.5f);
		
		pos.y = 0;
		pos.z = 0;
		Vector3 scale = new Vector3(fCharWidth, fCharWidth, 1);

		for(int i=0; i<n_Len; i++)
		{
			GameObject mojiTemplateW = new GameObject(i.ToString());
			mojiTemplateW.transform.parent = m_StringPanel.transform;
			
			mojiTemplateW.transform.localPosition = pos;
			mojiTemplateW.transform.localScale = scale;
			UITexture uiTextureW = mojiTemplateW.AddComponent<UITexture>();
			uiTextureW.material = Instantiate(mojiMaterial) as Material;
			uiTextureW.depth = 2;
			
			pos.x += fCharWidth;
		}
		TADebug.Log (eTAG, "SampleStringSet B");
		
		// The hint character is the one the player writes. In One mode only the first occurrence
		// of the target char is one; in Word mode every character is.
		bool	bIsHintSet			= false;
		m_nCurrentCharIndexInStr	= -1;
		m_CopybookTexture = new List<UITexture>();
		m_InputFrameTexture = new List<UITexture>();
		m_InputFramePosOrg = new List<Vector3>();
		m_InputFrameScaleOrg = new List<Vector3>();
		
		tegakiManager.boundingBoxes.Clear();
		
		for(int i=0; i<n_Len; i++)
		{
			TADebug.Log (eTAG, "SampleStringSet C" + i);
			GameObject tex = m_StringPanel.transform.FindChild(i.ToString()).gameObject;
			bool	bIsHintObj	= false;
			
			if (s_SubMode == def.eSubMode.One) {
				if ((false == bIsHintSet) && p_Str[i] == p_TargetChar) {
					bIsHintSet			= true;
					bIsHintObj			= true;
					
					// The target's place in the word is recorded only for copybook mode with
					// EveryChar recognition.
					if (bIsHintObj && s_bCopybookMode && tegakiManager.reconMode == TegakiManager2.eReconMode.EveryChar) {
						m_nCurrentCharIndexInStr = i;
					}
				}
			} else {
				bIsHintObj			= true;
			}
			float alpha;
			// Copybook mode shows hint glyphs at half alpha; otherwise hint glyphs are hidden. All
			// other glyphs are fully visible.
			if (s_bCopybookMode) {
				if (bIsHintObj) {
					alpha = 0.5f;
				} else {
					alpha = 1.0f;
				}
			} else {
				if (bIsHintObj) {
					alpha = 0.0f;
				} else {
					alpha = 1.0f;
				}
			}
			TADebug.Log (eTAG, "SampleStringSet D");
			UITexture uiTex = tex.GetComponent<UITexture>();
			if(uiTex != null)
			{
				uiTex.color = Color.black;
				m_CopybookTexture.Add(uiTex);
				
				if (bIsHintObj)
				{

					// Each input frame sits on top of its glyph and shares its scale; the stored
					// original position and scale let InputFrame_Focus undo focus changes.
					GameObject input = new GameObject(i.ToString() + "(Clone)");
					input.transform.parent = m_StringPanel.transform;
					
					UITexture uiTexBg = input.AddComponent<UITexture>();
					uiTexBg.material = Instantiate(mojiMaterial) as Material;
					uiTexBg.depth = 2;
					
					// khungのローカル座標をbox登録
					input.transform.localPosition = tex.transform.localPosition + m_InputFrameOffset;
					input.transform.localScale = tex.transform.localScale;
					
					m_InputFramePosOrg.Add(tex.transform.localPosition);
					m_InputFrameScaleOrg.Add(scale);
					
					Bounds		a_bounds	= NGUIMath.CalculateAbsoluteWidgetBounds( tex.transform );

					Vector3		v2Center	= new Vector3(a_bounds.center.x, a_bounds.center.y, 0);
					// The glyph's world-space centre is turned into a screen point through the UI
					// camera, and the frame size is scaled from the 768-pixel reference height.
					Vector3		scrPos		= uiCamera.camera.WorldToScreenPoint(v2Center);

					Vector3	a_bgScale	= input.transform.localScale;
					a_bgScale *= (Screen.height / 768.0f);

					Rect rc;
					// The rectangle is widened by c_InputFrameScaling. In reverse mode its origin
					// is offset the opposite way on both axes, matching the rotated screen.
					if (ReverseMode.isReverse) {
						rc = new Rect(
							scrPos.x + (a_bgScale.x / 2.0f) * c_InputFrameScaling,
							scrPos.y - (a_bgScale.y / 2.0f) * c_InputFrameScaling,
							a_bgScale.x * c_InputFrameScaling,
							a_bgScale.y * c_InputFrameScaling
						);
					} else {
						rc = new Rect(
							scrPos.x - (a_bgScale.x / 2.0f) * c_InputFrameScaling,
							scrPos.y + (a_bgScale.y / 2.0f) * c_InputFrameScaling,
							a_bgScale.x * c_InputFrameScaling,
							a_bgScale.y * c_InputFrameScaling
						);
					}

					// Boxes are added in the same order as m_InputFrameTexture, so frame index i
					// matches box i in the manager.
					rc = tegakiManager.Pos_ConvReconPos(rc, true);
					
					
					/////////////////////////////////////
					/// boundingBox
					tegakiManager.boundingBoxes.Add(rc);
					TADebug.Log (eTAG, "boundingBoxes " + rc.ToString ());

					UITexture uiInputTex = input.GetComponent<UITexture>();
					uiInputTex.shader = Shader.Find("Unlit/Transparent Colored");
					m_InputFrameTexture.Add (uiInputTex);
					uiInputTex.color = Color.black;
				}
				TADebug.Log (eTAG, "SampleStringSet E");

				// テクスチャ非同期ロード
				CharTable.TextureLoad(p_Str[i], new AssetAsyncLoader.OnLoaded(
					(System.Object p_Texture)=> {
						uiTex.mainTexture = (Texture2D)p_Texture;
					})
				);
				// The texture arrives later through the callback, but alpha is set now; each loop
				// pass has its own uiTex, so each callback fills its own glyph.
				uiTex.alpha = alpha;
			}
			TADebug.Log (eTAG, "SampleStringSet F");
		}	
		// Passes -1 unless the target's place in the word was recorded above.
		tegakiManager.startCharIndexSet(m_nCurrentCharIndexInStr);
		TADebug.Log (eTAG, "SampleStringSet End");
	}	


	void InputFrame_Focus (int p_nIndex)
	{
		// 前回の考査を止める
		int a_nIndex, a_nLastIndex;
		
		// With a frame focused, this loop runs once, for that frame only. It undoes the focus
		// enlargement and scales that frame's strokes back by 1/1.5.
		if (m_nCurrentCharIndex >= 0) {
			for (a_nIndex = a_nLastIndex = m_nCurrentCharIndex; a_nIndex <= a_nLastIndex; a_nIndex++){
				if (m_InputFrameTexture[a_nIndex] != null) {
					m_InputFrameTexture[a_nIndex].color = Color.black;
					Vector3 a_Sc = m_InputFrameTexture[a_nIndex].transform.localScale;
					a_Sc /= c_InputFrameScaling;
					m_InputFrameTexture[a_nIndex].transform.localScale = a_Sc;
				}
				// The glyph that the focus enlarged: the target's place in the word when one is set.
				int nCopybookCharIndex = (m_nCurrentCharIndexInStr != -1) ? m_nCurrentCharIndexInStr : a_nIndex;
				if (m_CopybookTexture[nCopybookCharIndex] != null) {
					Vector3 a_Sc = m_CopybookTexture[nCopybookCharIndex].transform.localScale;
					a_Sc /= c_InputCopybookScaling;
					m_CopybookTexture[nCopybookCharIndex].transform.localScale = a_Sc;
				}
				
				// 複数文字対応
				
				if (m_InputFrameTexture[a_nIndex] != null) {
					// The frame's panel-local position is mapped to screen pixels: parent offset
					// added, x scaled by a fixed ratio over the screen aspect, shifted by half of
					// 1024x768, and then scaled to the real screen.
					Vector3 a_posParent		= m_InputFrameTexture[a_nIndex].transform.parent.localPosition;
					Vector3 a_posBoundary	= m_InputFrameTexture[a_nIndex].transform.localPosition;
					Vector2	a_ScrSize		= GameUtils.ScreenSize();

					a_posBoundary			+= a_posParent;
					float	xRatio			= 1.33194592816824f / (a_ScrSize.x / a_ScrSize.y);
					a_posBoundary.x			*= xRatio;
		
					a_posBoundary.x			+= 512;
					a_posBoundary.y			+= 384f;
		
					a_posBoundary.x			*= (a_ScrSize.x / 1024.0f);
					a_posBoundary.y			*= (a_ScrSize.y / 768.0f);
					
					if (ReverseMode.isReverse) {
						a_posBoundary.x		= a_ScrSize.x - a_posBoundary.x;
						a_posBoundary.y		= a_ScrSize.y - a_posBoundary.y;
					}
					
					// Shrinks the strokes drawn in this frame around its centre so they stay in
					// step with the shrunken glyph.
					drawPath.Scale(a_nIndex, a_posBoundary, (1.0f / c_InputCopybookScaling));
				}
			}
		} else {
			// With no frame focused, every frame returns to its original scale and is hidden, and
			// any pulse tween is removed.
			a_nIndex					= 0;
			a_nLastIndex					= m_InputFrameTexture.Count - 1;
			
			for (; a_nIndex <= a_nLastIndex; a_nIndex++){
				Vector3 a_ScaleOvg		= m_InputFrameScaleOrg[a_nIndex];

				if (m_InputFrameTexture[a_nIndex] != null) {
					m_InputFrameTexture[a_nIndex].color = Color.black;
					m_InputFrameTexture[a_nIndex].transform.localScale	= a_ScaleOvg;
					m_InputFrameTexture[a_nIndex].enabled				= false;
				}
				int nCopybookCharIndex = (m_nCurrentCharIndexInStr != -1) ? m_nCurrentCharIndexInStr : a_nIndex;
				if (m_CopybookTexture[nCopybookCharIndex] != null) {
					m_CopybookTexture[nCopybookCharIndex].transform.localScale = a_ScaleOvg;
				}

				TweenColor tc = m_InputFrameTexture[a_nIndex].gameObject.GetComponent<TweenColor>();
				if (tc != null) {
					Destroy(tc);
				}
			}
		}
		
		
		// 今回の考査開始
		m_nCurrentCharIndex			= p_nIndex;

		// An index past the last frame, such as the one requested after the last character is
		// accepted, focuses nothing.
		if (m_nCurrentCharIndex < m_InputFrameTexture.Count) {
			if (m_InputFrameTexture[m_nCurrentCharIndex] != null) {
				m_InputFrameTexture[m_nCurrentCharIndex].color = Color.red;
				m_InputFrameTexture[m_nCurrentCharIndex].enabled = true;
			}
			
			if (m_InputFrameTexture[m_nCurrentCharIndex] != null) {
				Vector3 a_Sc = m_InputFrameTexture[m_nCurrentCharIndex].transform.localScale;
				// Scale grows by 1.25 and then by the mode's per-axis factor, e.g. 188 becomes
				// 235, and 258.5 vertically for small alphabet.
				a_Sc *= c_InputFrameScaling;
				a_Sc.x *= m_InputFrameScale.x;
				a_Sc.y *= m_InputFrameScale.y;
				a_Sc.z *= m_InputFrameScale.z;
				m_InputFrameTexture[m_nCurrentCharIndex].transform.localScale = a_Sc;
			}
			
			// コピーブックの文字相当のUITextureを大きくする
			int		nCopybookCharIndex;
			// In One mode the frame list holds only the hint character, so the glyph to enlarge is
			// found by its place in the word instead of the frame index.
			if (m_nCurrentCharIndexInStr != -1) {
				nCopybookCharIndex = m_nCurrentCharIndexInStr;
			} else {
				nCopybookCharIndex = m_nCurrentCharIndex;
			}

			if (m_CopybookTexture[nCopybookCharIndex] != null) {
				Vector3 a_Sc = m_CopybookTexture[nCopybookCharIndex].transform.localScale;
				a_Sc *= c_InputCopybookScaling;
				m_CopybookTexture[nCopybookCharIndex].transform.localScale = a_Sc;
			}
			
			// 現在考査中の文字を表す枠線を大きくちょっと点滅させる
			TweenColor tc = m_InputFrameTexture[m_nCurrentCharIndex].gameObject.GetComponent<TweenColor>();
			if (tc != null) {
				Destroy(tc);
			}
			// Any previous pulse is removed first, so only one colour tween runs on the frame;
			// this one swings between two reds every second.
			tc = m_InputFrameTexture[m_nCurrentCharIndex].gameObject.AddComponent<TweenColor>();
			tc.duration = 1.00f;
			tc.from = new Color(1.00f, 0.00f, 0.00f, 1.00f);
			tc.to = new Color(0.75f, 0.00f, 0.00f, 1.00f);
			tc.method = UITweener.Method.Linear;
			tc.style = UITweener.Style.PingPong;
			tc.Play(true);
		}
		
		// Each focus change restarts the hint timer with the first-show delay.
		HintButton_Watch_Start(def.c_HintTimeAtFirst);
	}

	void InputFrame_Flash()
	{
		// Reads the frame at m_nCurrentCharIndex, so it must be called before focus moves on.
		if (m_InputFrameTexture[m_nCurrentCharIndex] != null) {
			StartCoroutine("InputFrame_Flash_Exec");
		}
	}

	IEnumerator InputFrame_Flash_Exec()
	{
		Color a_KeepColor = m_InputFrameTexture [m_nCurrentCharIndex].color;
		a_KeepColor = Color.blue;
		Vector3 a_KeepSc = m_InputFrameTexture [m_nCurrentCharIndex].transform.localScale;
		
		TweenColor tc = m_InputFrameTexture [m_nCurrentCharIndex].gameObject.GetComponent<TweenColor> ();
		TweenScale sc = m_InputFrameTexture [m_nCurrentCharIndex].gameObject.GetComponent<TweenScale> ();
		
		if (tc != null) {
			Destroy (tc);
		}
		
		if (sc != null) {
			Destroy (sc);
		}
		
		// Colour and scale tweens are replaced rather than stacked: a fast colour ping-pong to
		// yellow and a 1.2x scale pulse.
		tc = m_InputFrameTexture[m_nCurrentCharIndex].gameObject.AddComponent<TweenColor>();
		sc = m_InputFrameTexture[m_nCurrentCharIndex].gameObject.AddComponent<TweenScale>();
		
		tc.duration = 0.05f;
		tc.from = a_KeepColor;
		tc.to = Color.yellow;
		tc.method = UITweener.Method.Linear;
		tc.style = UITweener.Style.PingPong;
		tc.Play(true);
		
		sc.duration = 0.25f;
		sc.from = a_KeepSc;
		sc.to = a_KeepSc * 1.2f;
		sc.method = UITweener.Method.EaseOut;
		sc.style = UITweener.Style.PingPong;
		sc.Play(true);
		
		yield return new WaitForSeconds(0.5f);
		
		Destroy (tc);
		Destroy (sc);
		m_InputFrameTexture [m_nCurrentCharIndex].color = a_KeepColor;
		m_InputFrameTexture [m_nCurrentCharIndex].transform.localScale = a_KeepSc;
		// After 0.5 s the tweens are removed, the saved scale is restored and the frame is hidden.
		m_InputFrameTexture [m_nCurrentCharIndex].enabled = false;
	}

	void onAlertButtonClicked(string positiveButton)
	{
		Debug.Log("alertButtonClickedEvent: " + positiveButton);
		// Both handlers are removed on either event, so each subscription lasts for a single
		// alert.
		EtceteraAndroidManager.alertButtonClickedEvent -= onAlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= onAlertCancelled;
		// Only a click whose label equals the saved positive label opens the review page.
		if(positiveButton.Equals(m_AlertPositiveButtonLabel)){
			Application.OpenURL(def.c_GooglePlayReviewUrl);
		}
	}
	void onAlertCancelled()
	{
		Debug.Log("onAlertCancelled");
		EtceteraAndroidManager.alertButtonClickedEvent -= onAlertButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= onAlertCancelled;
	}


	void HintButton_Disable() {
		Debug.Log("HintButton_Disable");
		// Stopping the timer keeps a pending wait from showing the button again after it has been
		// hidden.
		StopCoroutine("HintButton_Watch_Exec");
		hintButton.SetActive(false);
	}
	void HintButton_Enable() {
		Debug.Log("HintButton_Enable");
		hintButton.SetActive(true);
	}
	void HintButton_Watch_Start(float p_fWatchTime) {
		// Copybook mode never shows the hint button, because the glyphs are already visible.
		if (s_bCopybookMode) {
			return;
		}

		Debug.Log("HintButton_Watch_Start");
		StopCoroutine("HintButton_Watch_Exec");
		StartCoroutine("HintButton_Watch_Exec", p_fWatchTime);
	}
	/// <summary>
	/// The button appears only if the wait runs to the end without being stopped or restarted.
	/// </summary>
	IEnumerator HintButton_Watch_Exec(float p_fWatchTime) {
		Debug.Log("HintButton_Watch_Exec");
		yield return new WaitForSeconds(p_fWatchTime);
		HintButton_Enable();
	}

	void onHintButtonDidPush(GameObject sender) {
		Debug.Log("onHintButtonDidPush");
		// Hiding the button also stops its timer; HintShow_Exec starts it again after the hint has
		// shown.
		StartCoroutine("HintShow_Exec");
		HintButton_Disable();
	}
	void onHintButtonDidRelease(GameObject sender) {
		Debug.Log("onHintButtonDidRelease");
	}

	IEnumerator HintShow_Exec() {
		Debug.Log("HintShow_Exec");
		HintShow_Enable();
		yield return new WaitForSeconds(def.c_HintShowTime);
		HintShow_Disable();
		HintButton_Watch_Start(def.c_HintTime);
	}
	void HintShow_Enable() {
		Debug.Log("HintShow_Enable");

		// The current alphas are saved in list order and all glyphs are set to half alpha.
		m_CopybookTextureAlpha = new List<float>();
		foreach (UITexture uiTex in m_CopybookTexture) {
			m_CopybookTextureAlpha.Add(uiTex.alpha);
			uiTex.alpha = 0.5f;
		}

	}
	void HintShow_Disable() {
		Debug.Log("HintShow_Disable");
		int	i = 0;
		// The alphas are restored by position, so m_CopybookTexture must not be rebuilt while a
		// hint is showing.
		foreach (UITexture uiTex in m_CopybookTexture) {
			uiTex.alpha = m_CopybookTextureAlpha[i];
			i++;
		}
	}
}
