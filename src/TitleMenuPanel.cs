/*
 * Slides the title menu panel in from below and back out with iTween, and forwards its button
 * presses to SceneTitle as events. Presses count only from the end of the slide-in until Close
 * starts, as tracked by m_bOpened.
 */
using UnityEngine;

public class TitleMenuPanel : MonoBehaviour {

	public SceneTitle sceneTitle;
	private Vector3 m_OrgPos;
	private bool m_bOpened;

	// Use this for initialization
	void Awake ()
	{
		m_bOpened = false;
	}
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void Open()
	{
		// The current position is taken as home, and onClosed restores it so that the next Open
		// captures the same point.
		m_OrgPos = transform.localPosition;
		gameObject.SetActive(true);
		// Starts 768 units below home and eases up to it over one second, then calls onOpened.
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
		sceneTitle.Event(SceneTitle.eEvent.MenuClosed);
		gameObject.SetActive(false);
		gameObject.transform.localPosition = m_OrgPos;
	}

	void onStartButtonDidPush()
	{
		if (m_bOpened) {
			SoundHelper.SePlayOneShot("jg013");
			sceneTitle.Event(SceneTitle.eEvent.MenuClose, SceneTitle.eEvent.SelectModeOpen);
		}
	}

	void onHelpButtonDidPush()
	{
		if (m_bOpened) {
			sceneTitle.Event(SceneTitle.eEvent.MenuClose, SceneTitle.eEvent.HelpOpen);
		}
	}
}
