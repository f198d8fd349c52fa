/*
 * Difficulty choice panel: each of the three buttons writes the sub mode, copybook flag and
 * difficulty into static fields of ScenePlay and SceneTitle, then asks SceneTitle to close this
 * panel. When the slide-out finishes, onClosed reports SelectDifClosed and then the stored
 * follow-up event with the stored mode table number. The button pressed before closing therefore
 * decides where control goes next.
 */
using UnityEngine;

public class TitleSelectDifPanel : MonoBehaviour {

	public SceneTitle sceneTitle;
	private Vector3 m_OrgPos;
	private bool m_bOpened;
	private bool m_bCancel;
	private SceneTitle.eEvent m_NextEvent;
	private int m_NextMode;

	// Use this for initialization
	void Start ()
	{
		m_bOpened = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void Open()
	{
		m_OrgPos = transform.localPosition;
		gameObject.SetActive(true);
		m_bCancel = false;
		gameObject.transform.localPosition = m_OrgPos;
		iTween.MoveFrom(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f, "time", 1f, "easetype", iTween.EaseType.easeOutQuart, "looptype", iTween.LoopType.none, "oncomplete", "onOpened", "oncompletetarget", gameObject));
	}
	public void Close()
	{
		m_bOpened = false;
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "y", m_OrgPos.y - 768f - 100f, "time", 0.75f, "easetype", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "oncomplete", "onClosed", "oncompletetarget", gameObject));
	}

	void onOpened()
	{
		m_bOpened = true;
	}
	
	void onClosed()
	{
		sceneTitle.Event(SceneTitle.eEvent.SelectDifClosed);
		// After Return, m_NextMode is not updated, so it still holds the value from the last
		// difficulty press, or 0 if there was none.
		sceneTitle.Event(m_NextEvent, m_NextMode);
		gameObject.SetActive(false);
		gameObject.transform.localPosition = m_OrgPos;
	}

	void onReturnButtonDidPush()
	{
		m_bCancel = true;
		m_NextEvent = SceneTitle.eEvent.SelectModeOpen;
		sceneTitle.Event(SceneTitle.eEvent.SelectDifClose);
	}

	void onEasyButtonDidPush()
	{
		if (m_bOpened) {
			// Easy uses the One sub mode with the copybook on, Normal uses Word with it on, and
			// Hard uses Word with it off.
			ScenePlay.subMode = GameDefinitions.eSubMode.One;
			ScenePlay.copybookMode = true;
			SceneTitle.difficulty = GameDefinitions.eDifficulty.Easy;
			m_NextEvent = SceneTitle.eEvent.SelectDrillOpen;
			// Carries the mode table number set by the mode panel forward as the argument of
			// SelectDrillOpen.
			m_NextMode = ScenePlay.modeTableNo;
			sceneTitle.Event(SceneTitle.eEvent.SelectDifClose);
		}
	}
	
	void onNormalButtonDidPush()
	{
		if (m_bOpened) {
			ScenePlay.subMode = GameDefinitions.eSubMode.Word;
			ScenePlay.copybookMode = true;
			SceneTitle.difficulty = GameDefinitions.eDifficulty.Normal;
			m_NextEvent = SceneTitle.eEvent.SelectDrillOpen;
			m_NextMode = ScenePlay.modeTableNo;
			sceneTitle.Event(SceneTitle.eEvent.SelectDifClose);
		}
	}

	void onHardButtonDidPush()
	{
		if (m_bOpened) {
			ScenePlay.subMode = GameDefinitions.eSubMode.Word;
			ScenePlay.copybookMode = false;
			SceneTitle.difficulty = GameDefinitions.eDifficulty.Difficult;
			m_NextEvent = SceneTitle.eEvent.SelectDrillOpen;
			m_NextMode = ScenePlay.modeTableNo;
			sceneTitle.Event(SceneTitle.eEvent.SelectDifClose);
		}
	}
}
