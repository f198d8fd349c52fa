/*
 * Drill list panel: ContentSet fills a UIGrid with one button for each entry in a mode table's
 * MENU array, and each button shows a crown icon for that drill's stored clear level at the chosen
 * difficulty. A press records the drill index and its property key, then closes the panel. When
 * the slide-out ends, onClosed gathers that drill's CONTENT paths and hands them, with the mode,
 * to ScenePlay. It then either changes to the PLAY scene or, after Return, sends the stored
 * follow-up event. ContentSet must run first, since no drill buttons exist before it does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LitJson;

public class TitleSelectDrillPanel : MonoBehaviour {

	public SceneTitle sceneTitle;
	public UIGrid		listGrid;
	public GameObject	prefDrillButton;
	
	static private string[] c_IconSpriteName = {
		"mj_crown_01",
		"mj_crown_02",
		"mj_crown_03",
	};
	
	private Vector3 m_OrgPos;
	private bool m_bOpened;
	private bool m_bCancel;

	public bool isOpened { get { return m_bOpened; } }

	private GameDefinitions.eMode	m_SelectedMode;
	private int					m_SelectedModeIndex;
	private int					m_nSelectedDrill;
	private SceneTitle.eEvent	m_NextEvent;



	// Use this for initialization
	void Start()
	{
		m_bOpened = false;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/**
	 *	@brief	データセット
	**/
	public void ContentSet( int p_nModeIndex, GameDefinitions.eDifficulty p_Difficulty )
	{
		//	mode-table.json から、対象のデータを参照する
		JsonData tbl_data = null;
		tbl_data = ModeTable.TableGet( p_nModeIndex );
		// With no table for the index, the grid and m_SelectedModeIndex keep their earlier
		// contents.
		if (tbl_data != null ) {
			m_SelectedModeIndex = p_nModeIndex;
			JsonData list_data = tbl_data["MENU"];
			int array_num = list_data.Count;
			
			// Old buttons are removed first so that reopening for another mode does not stack
			// lists; setting maxPerLine to the count keeps every button on one line.
			GameUtils.RemoveChildAll( listGrid.gameObject );
			listGrid.maxPerLine = array_num;
			for( int cnt = 0; cnt < array_num; cnt++ ) {
				//	prefabを元に、DrillButtonを生成する
				GameObject btn_obj = (GameObject)UnityEngine.Object.Instantiate( prefDrillButton );
				
				//	GeneralData 関連 - 各GameObjectに内部的に持っているデータの定義
				GeneralData data_info = btn_obj.GetComponent<GeneralData>();
				// The button's position in MENU; onButtonDidPush reads it back to pick the drill.
				data_info.intValue = cnt;
				
				//	ドリルの進捗をチェックする
				string drill_prop = (string)tbl_data["NAME"] + "_" + (string)list_data[cnt]["PROP_KEY"] + "_" + p_Difficulty.ToString();
				int nClear = Config.IntGet( Config.eProperty.bModeCleared, drill_prop );
				data_info.stringValue = drill_prop;	// あとで使うProperty用文字列を渡しておく
				
				//	Setup - Callback
				UIButtonMessage btn_msg = btn_obj.GetComponent<UIButtonMessage>();
				btn_msg.target = gameObject;
				btn_msg.functionName = "onButtonDidPush";
				UIButtonSoundHelper btn_sound = btn_obj.GetComponent<UIButtonSoundHelper>();
				btn_sound.soundType = SoundHelper.eType.Select;
				
				//	Setup - UI Param
				DrillButtonAdd( btn_obj );
				DrillButtonSet( btn_obj, nClear, list_data[cnt] );
			}
			listGrid.repositionNow = true;
		}
		return;
	}
		
	/**
	 *	@brief	ドリルボタンの設定
	**/
	void DrillButtonSet( GameObject p_Obj, int p_nClearLevel, JsonData p_Data )
	{
		//	各Childに持たせているComponentを取得する
		UISprite cSpIcon = p_Obj.transform.FindChild( "Icon" ).gameObject.GetComponent<UISprite>();
		UILabel cLaText = p_Obj.transform.FindChild( "Label" ).gameObject.GetComponent<UILabel>();
		
		//	Text
		cLaText.text = (string)p_Data["NAME"];
		
		//	Sprite
		cSpIcon.spriteName = c_IconSpriteName[ p_nClearLevel ];
		cSpIcon.MakePixelPerfect();
	}
	
	/**
	ドリルボタンの追加
	**/
	void DrillButtonAdd( GameObject p_Obj )
	{
		GameUtils.AttachChild( listGrid.gameObject, p_Obj );
		p_Obj.transform.localPosition = Vector3.zero;
	}

	public void Open()
	{
		m_OrgPos = transform.localPosition;
		gameObject.SetActive(true);
		m_bCancel = false;
		// Opens from 868 units below and closes to 768 below, the reverse of the offsets the other
		// title panels use.
		iTween.MoveFrom(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f - 100f, "time", 1f, "easetype", iTween.EaseType.easeOutQuart, "looptype", iTween.LoopType.none, "oncomplete", "onOpened", "oncompletetarget", gameObject));
	}
	public void Close()
	{
		m_bOpened = false;
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f, "time", 0.75f, "easetype", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "oncomplete", "onClosed", "oncompletetarget", gameObject));
	}

	void onOpened()
	{
		m_bOpened = true;
	}
	
	void onClosed()
	{
		//	ドリルデータパスを生成
		List<string> drill = new List<string>();
		// This runs on both confirm and Return, so ScenePlay receives the drill at
		// m_nSelectedDrill even when the panel was cancelled (index 0 if nothing was pressed).
		JsonData tbl_data = ModeTable.TableGet(m_SelectedModeIndex);
		JsonData list_data = tbl_data["MENU"];
		JsonData drill_data = list_data[m_nSelectedDrill]["CONTENT"];
		int drill_num = drill_data.Count;
		for( int cnt = 0; cnt < drill_num; cnt++ )
		{
			string data_path = (string)drill_data[cnt];
			drill.Add( data_path );
		}
		
		//	ScenePlay に必要なデータを登録する
		m_SelectedMode = GameUtils.EnumGet<GameDefinitions.eMode>((string)tbl_data["RECON_MODE"]);
		ScenePlay.ParamSet( m_SelectedMode, m_SelectedModeIndex, drill );
		
		//	画面遷移を実行する
		sceneTitle.Event(SceneTitle.eEvent.SelectDrillClosed);
		if (m_bCancel) {
			sceneTitle.Event(m_NextEvent);
		} else {
			sceneTitle.Event(SceneTitle.eEvent.SceneChange, GameDefinitions.Scene.PLAY);
		}
		gameObject.SetActive(false);
		gameObject.transform.localPosition = m_OrgPos;
	}

	void onButtonDidPush( GameObject sender )
	{
		Debug.Log("onButtonDidPush "+ sender);
		GeneralData data_info = sender.GetComponent<GeneralData>();
		Debug.Log("index = " + data_info.intValue);

		// Presses during the slide animations are ignored, although the sender is still logged.
		if (m_bOpened) {
			ScenePlay.currentDrillProperty = data_info.stringValue;
			m_nSelectedDrill = data_info.intValue;
			sceneTitle.Event(SceneTitle.eEvent.SelectDrillClose);
		}
	}
	
	void onReturnButtonDidPush()
	{
		m_bCancel = true;
		m_NextEvent = SceneTitle.eEvent.SelectDifOpen;
		sceneTitle.Event(SceneTitle.eEvent.SelectDrillClose);
	}
}
