/*
 * Drives the title screen. Start builds the background and three animation layers, and when all
 * three report loaded it does one of two things. On the first visit it plays the logo-then-menu
 * opening; on later visits it reopens the drill selection at the index last used. Event is the
 * single dispatcher for panel changes, and a close event can store a follow-up event that runs
 * when the panel reports it has closed. Statics keep the visit count, drill index and difficulty
 * across reloads of the scene, and on Android the Escape key shows the loading screen and quits.
 */
using UnityEngine;
using System.Collections;

public class SceneTitle : MonoBehaviour
{
    /// <summary>
    /// Counts finished title entries across scene reloads; 0 means the opening has not been shown
    /// yet.
    /// </summary>
    static int s_nCount = 0;
    //	タイトルから呼ばれるイベント
    public enum eEvent
    {
        None,
        LogoOpen,
        LogoOpened,
        CharOpen,
        MenuOpen,
        MenuClose,
        MenuClosed,
        SelectModeOpen,
        SelectModeClose,
        SelectModeClosed,
        SelectModeRedraw,
        SelectDrillOpen,
        SelectDrillClose,
        SelectDrillClosed,
        SelectDifOpen,
        SelectDifClose,
        SelectDifClosed,
        SelectCharOpen,
        SelectCharClose,
        SelectCharClosed,
        SceneChange,
        HelpOpen,
        HelpClose,
        ConfigOpen,
        ConfigClose,
    }

    public static SceneTitle instance { get { return s_Instance; } }
    static SceneTitle s_Instance = null;

    public UIPanel commonPanel;

    public TitleLogoPanel logoPanel;
    public TitleCharPanel charPanel;
    public TitleMenuPanel menuPanel;
    public TitleSelectModePanel selectModePanel;
    public TitleSelectDifPanel selectDifPanel;
    public TitleSelectDrillPanel selectDrillPanel;
	public GameObject lwfRoot;
    string[] c_LWF = new string[] { "title_usagi", "title_panda", "title_logo"   };
    /// <summary>
    /// Set by MenuClose and SelectModeClose and run by every Closed case. SelectDrillClose and
    /// SelectDifClose leave it unchanged, so their Closed events run the value stored last.
    /// </summary>
    eEvent m_NextEvent;
    /// <summary>
    /// True from MenuOpen until MenuClose; Escape is only acted on while it is set.
    /// </summary>
    bool m_bExitEnable;
    bool m_bAppExiting;

    bool m_bDialogOpening;

    /// <summary>
    /// Static, so a return to the title reopens the same drill mode.
    /// </summary>
    static int s_LastDrilModeIndex;
    static public def.eDifficulty difficulty { 
        set { s_Difficulty = value; } 
        get { return s_Difficulty; } 
    }
    static def.eDifficulty s_Difficulty;

	void Awake()
	{
		s_Instance = this;
		
		def.CommonInit(def.Scene.TITLE);
	}

	void OnDestroy()
	{
		Debug.Log("SceneTitle:OnDestroy");
	}

    void Start()
    {
        Loading.Active();
		float depth = 0;
		// The background is created apart from the counted list, so only the three c_LWF files are
		// waited on.
		LWFSampleObject bg = LWFSampleObject.Create("title_bg", new Vector3(0,0,depth), Vector3.one, lwfRoot, true).GetComponent<LWFSampleObject>();
		bg.gameObject.layer = LayerMask.NameToLayer("BG");
		depth--;
		
        // Shared by the three onLoaded delegates: each load takes one off, and the one that
        // reaches 0 runs the entry step.
        int nLoadCount = c_LWF.Length; 
        foreach (string file in c_LWF){
			LWFSampleObject lwfObj = LWFSampleObject.Create(file, new Vector3(0,0,depth), Vector3.one, lwfRoot, false).GetComponent<LWFSampleObject>();
            lwfObj.onLoaded = delegate(LWFSampleObject sender){
                --nLoadCount;
                if(nLoadCount == 0){
					if(0 == s_nCount) Event(eEvent.LogoOpen);
					else Event(eEvent.SelectDrillOpen, s_LastDrilModeIndex);
					SoundHelper.BgmPlay(SoundHelper.eType.Bgm, true);
					Loading.Deactive();
					// Raised after the first entry, so later visits go to the drill branch.
					++s_nCount;
				}
            };
			lwfObj.gameObject.layer = LayerMask.NameToLayer("BG");
			depth--;
        }
    }

    void Update()
    {
        // GetKey stays true on every frame the key is held; once exit has begun it is not started
        // again.
        if (m_bExitEnable && !m_bDialogOpening && !m_bAppExiting && Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
        {
            // Also makes Event ignore every later call.
            m_bAppExiting = true;
            StartCoroutine("AppExit_Exec");
        }
    }

    public void Event(eEvent p_Event, object p_Param = null, object p_Param2 = null)
    {
        if (m_bAppExiting == true) return;

        switch (p_Event)
        {
            case eEvent.LogoOpen:
                // After a 2-second delay the menu opens (see MenuOpen_Exec).
                StartCoroutine("MenuOpen_Exec", 2);
                break;
            case eEvent.LogoOpened:
                Event(eEvent.MenuOpen);
                break;
            case eEvent.CharOpen:
                break;
            case eEvent.SceneChange:
                // p_Param must be a def.Scene; the title is pushed so that ScenePop can return to
                // it.
                GameSystem.ScenePush((def.Scene)p_Param, null);
                break;
            case eEvent.MenuOpen:
                m_bExitEnable = true;
                menuPanel.Open();
                break;
            case eEvent.MenuClose:
                m_bExitEnable = false;

                // p_Param, when given, is the eEvent to run once the menu reports MenuClosed.
                if (p_Param != null) m_NextEvent = (eEvent)p_Param;
                else m_NextEvent = eEvent.None;
                menuPanel.Close();
                break;
            case eEvent.MenuClosed:
                if (m_NextEvent != eEvent.None) Event(m_NextEvent);
                break;
            case eEvent.SelectModeOpen:
                selectModePanel.Open();
                break;
            case eEvent.SelectModeClose:

                if (p_Param != null) m_NextEvent = (eEvent)p_Param;
                else m_NextEvent = eEvent.None;
                selectModePanel.Close();
                break;
            case eEvent.SelectModeClosed:
                if (m_NextEvent != eEvent.None) Event(m_NextEvent);
                break;
            case eEvent.SelectModeRedraw:
                // The redraw is skipped when no mode panel is assigned.
                if (selectModePanel != null) selectModePanel.PurchaseCheck();
                break;
            case eEvent.SelectDrillOpen:
                // p_Param must be a boxed int here; a null one fails the cast.
                s_LastDrilModeIndex = (int)p_Param;
                selectDrillPanel.ContentSet(s_LastDrilModeIndex, s_Difficulty);
                selectDrillPanel.Open();
                break;
            case eEvent.SelectDrillClose:
                selectDrillPanel.Close();
                break;
            case eEvent.SelectDrillClosed:
                if (m_NextEvent != eEvent.None) Event(m_NextEvent);
                break;
            case eEvent.SelectDifOpen:
                selectDifPanel.Open();
                break;
            case eEvent.SelectDifClose:
                selectDifPanel.Close();
                break;
            case eEvent.SelectDifClosed:
                if (m_NextEvent != eEvent.None) Event(m_NextEvent);
                break;
            case eEvent.SelectCharOpen:
                break;
            case eEvent.SelectCharClose:
                break;
            case eEvent.HelpOpen:
                break;
            case eEvent.HelpClose:
                break;
            case eEvent.ConfigOpen:
                break;
            case eEvent.ConfigClose:
                break;
        }
    }


    IEnumerator MenuOpen_Exec(float p_fDelay)
    {

        // With p_fDelay 2, the sound plays after 1 second and the menu opens after 2.
        yield return new WaitForSeconds(p_fDelay / 2);
        SoundHelper.SePlayOneShot("jg028");
        yield return new WaitForSeconds(p_fDelay / 2);
        Event(eEvent.MenuOpen);
    }

    //-----------------------------------------------------------------------------------------
    //【オプション】が押された
    //-----------------------------------------------------------------------------------------
    void onOptionButtonDidPush()
    {
        Debug.Log("onOptionButtonDidPush");
        // While the option dialog is open, Escape is ignored and button shortcuts are off; the
        // dialog's close callback turns both back on.
        m_bDialogOpening = true;
        UIButtonShortcutKey.tempDisable = true;
        OptionPanel option_panel = OptionPanel.Create(commonPanel, def.c_PrefabPath + "OptionPanel");
        option_panel.onClosedDel = delegate() {
                m_bDialogOpening = false;
                UIButtonShortcutKey.tempDisable = false;
            };
        option_panel.Open();
    }

    //-----------------------------------------------------------------------------------------
    //【ヘルプ】が押された
    //-----------------------------------------------------------------------------------------
    void onHelpButtonDidPush(GameObject sender)
    {
        Debug.Log("onHelpButtonDidPush ");

        EtceteraAndroid.showCustomWebView(def.c_WebUrl, true, false);
    }


    public void drillRedraw()
    {
        // Refreshes the open drill panel with the stored index and the current difficulty; a
        // closed panel is left alone.
        if (selectDrillPanel.isOpened)
        {
            selectDrillPanel.ContentSet(s_LastDrilModeIndex, s_Difficulty);
        }
    }
    //-----------------------------------------------------------------------------------------
    //【アプリケーション終了】
    //-----------------------------------------------------------------------------------------
    IEnumerator AppExit_Exec()
    {
        // Shows the loading screen without its icon, then quits half a second later.
        Loading.hiddenIcon = true;
        Loading.Active();
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }
}
