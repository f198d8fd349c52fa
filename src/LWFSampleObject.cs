/*
 * Wraps an LWF movie in a root GameObject, and callers position and scale that root. Create builds
 * the root and a child that carries this component, turns off auto-update and asks for a
 * streaming-assets path. Start then loads the movie, either synchronously or in a coroutine. Once
 * loaded, it offsets the child by half the movie size and wires the "screen_touched" and
 * "appeal_end" movie events to the public delegates. Nothing plays until PlayFromTop or
 * PlayLoopPart turns auto-update back on.
 */
using UnityEngine;
using System.Collections;
using LWF;


public class LWFSampleObject : LWFObject 
{
	static string eTAG = "LWFSampleObject";

	public bool isSyncLoad;
	public bool isLoadFromStreamingAssets;

	private GameObject m_RootObject = null;
	public GameObject rootObject
	{
		get { return m_RootObject; }
	}

	public delegate void OnAppealEnd(LWFSampleObject sender);
	private OnAppealEnd m_onAppealEnd = null;
	public OnAppealEnd onAppealEnd
	{
		get { return m_onAppealEnd; }
		set { m_onAppealEnd = value; }
	}

	public delegate void OnScreenTouched(LWFSampleObject sender);
	private OnScreenTouched m_onScreenTouched = null;
	public OnScreenTouched onScreenTouched
	{
		get { return m_onScreenTouched; }
		set { m_onScreenTouched = value; }
	}

	public delegate void OnLoaded(LWFSampleObject sender);
	private OnLoaded m_onLoaded = null;
	public OnLoaded onLoaded
	{
		get { return m_onLoaded; }
		set { m_onLoaded = value; }
	}

	//-----------------------------------------------------------------------------
	//	メソッド

	public static LWFSampleObject Create(string p_LWFName, Vector3 p_CenterPos, Vector3 p_Scale, GameObject p_Parent = null, bool p_bFillScreen = false)
	{
		if (p_bFillScreen)
		{
			// Only x is widened, by the screen aspect divided by 720/480. A 1920x1080 screen gives
			// 1920*480/(1080*720) ≈ 1.185.
			float adjustX =  (float)Screen.width * 480.0f / ((float)Screen.height * 720.0f);
			p_Scale.x *= adjustX;
		}

		GameObject rootObject = new GameObject("LWFSampleObjectRoot");
		if (p_Parent != null)
		{
			GameUtils.AttachChild(p_Parent, rootObject);
		}

		GameObject lwfObject = new GameObject("LWFSampleObject");
		GameUtils.AttachChild(rootObject, lwfObject);

		rootObject.transform.localPosition = p_CenterPos;
		rootObject.transform.localScale = p_Scale;
			
		LWFSampleObject samples = lwfObject.AddComponent<LWFSampleObject>();
		// Only the bare name is stored here; Start adds def.c_LWFPath because
		// isLoadFromStreamingAssets is set below.
		samples.lwfName = p_LWFName;

		samples.m_RootObject = rootObject;
		// Keeps the movie frozen after loading until one of the Play methods is called.
		samples.SetAutoUpdate(false);

		samples.isLoadFromStreamingAssets = true;

		return samples;
	}

	public void SetAlpha(float p_fAlpha)
	{
		lwf.rootMovie.alpha = p_fAlpha;
	}

	public void SetPosition(Vector3 p_CenterPos)
	{
		m_RootObject.transform.localPosition = p_CenterPos;
	}

	public void MoveTo(Vector3 p_ToPos)
	{
		// Tweens the root in local space over one second at linear speed, without looping.
		iTween.MoveTo(m_RootObject, iTween.Hash(
			"position", p_ToPos,
			"islocal", true,
			"time", 1.0f,
			"easetype", iTween.EaseType.linear,
			"looptype", iTween.LoopType.none
			));
	}

	public void SetScale(Vector3 p_Scale)
	{
		m_RootObject.transform.localScale = p_Scale;
	}

	public void ScaleTo(Vector3 p_ToScale)
	{
		iTween.ScaleTo(m_RootObject, iTween.Hash(
			"scale", p_ToScale,
			"islocal", true,
			"time", 1.0f,
			"easetype", iTween.EaseType.linear,
			"looptype", iTween.LoopType.none
			));
	}
	
	private IEnumerator Start ()
	{
		if (isLoadFromStreamingAssets)
		{
			// After this, lwfName holds the prefixed path.
			lwfName = def.c_LWFPath + lwfName;
		}

		// For a name of "a/b.lwf" dir becomes "a/". A bare "b.lwf" yields an empty dir, which gets
		// no slash.
		var dir = System.IO.Path.GetDirectoryName(lwfName);
		// DirecotryName does not add a path delimiter, add one if the path is not empty.
		if (dir.Length > 0)
		{
			dir += "/";
		}
		if (Application.isEditor) {
			UseDrawMeshRenderer();
		}

		AddLoadCallback(delegate(LWFObject o) {
			TADebug.Log(eTAG, "onLoaded");
			var pos = gameObject.transform.localPosition;
			// Moves the child left by half the movie width and up by half its height, relative to
			// the root.
			pos.x -= lwf.width / 2;
			pos.y += lwf.height / 2;
			gameObject.transform.localPosition = pos;

			if (onLoaded != null) {
				onLoaded(this);
			}
		});

		if (isSyncLoad)
		{
			Load(lwfName, dir, string.Empty);
		}
		else
		{
			// The coroutine waits for the async load, so the event handlers below are set only
			// after it finishes.
			yield return StartCoroutine(AsyncLoad(lwfName, dir, string.Empty));
		}
		
		SetEventHandler("screen_touched", delegate(Movie movie, Button button) {
			TADebug.Log(eTAG, "screen_touched");
			if (onScreenTouched != null)
			{
				onScreenTouched(this);
			}
		});
		
		SetEventHandler("appeal_end", delegate(Movie movie, Button button) {
			TADebug.Log(eTAG, "appeal_end");
			if (onAppealEnd != null)
			{
				onAppealEnd(this);
			}
		});
	}

	public void PlayFromTop()
	{
		SetAutoUpdate(true);
		// Restarts from frame 0 with auto-update on.
		lwf.rootMovie.GotoAndPlay(0);
	}

	public void PlayLoopPart()
	{
		SetAutoUpdate(true);
		// Jumps to the movie's "loop" label with auto-update on.
		lwf.rootMovie.GotoLabel("loop");
	}

	public void BoundAnimation()
	{
		// Punches the root's scale by (1.1, 1.1, 1) over one second.
		iTween.PunchScale(m_RootObject, new Vector3(1.1f, 1.1f, 1.0f), 1.0f);
	}
}
