/*
 * Shows the title logo by dropping three letter sprites into place with bounces, each with a
 * slight endless pulse in size. Open activates the panel and starts the tweens. The sprites use
 * random durations and delays, so they land at different times. sceneTitle receives LogoOpened
 * when spKA lands, even if other letters are still moving.
 */
using UnityEngine;

public class TitleLogoPanel : MonoBehaviour {

    public SceneTitle   sceneTitle;

    public UISprite spKA;
    public UISprite spKI;
    public UISprite spDO;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Open()
    {
        gameObject.SetActive(true);

        AnimStart( spKA );
        AnimStart( spKI );
        AnimStart( spDO );
    }

    void AnimStart( UISprite sp )
    {
        // Starts 480 units above the sprite's local position and falls back with a bounce over
        // 2–2.5 s, after a random delay of up to 0.2 s.
        iTween.MoveFrom( sp.gameObject, iTween.Hash(
            "islocal",  true,
            "y", sp.gameObject.transform.localPosition.y + (480),
            "time", 2.0f + UnityEngine.Random.value * 0.5f,
            "delay", UnityEngine.Random.value * 0.2f,
            "easetype", iTween.EaseType.easeOutBounce,
            "looptype", iTween.LoopType.none,
            "oncomplete", "onOpened",
            "oncompletetarget", gameObject,
            "oncompleteparams", sp
            ) );

        Vector3     vScale;
        vScale  = sp.gameObject.transform.localScale;
        // Pulses between the current scale and 95% of it for 3–3.2 s each way; pingPong loops it
        // without end.
        vScale *= 0.95f;

        iTween.ScaleTo(sp.gameObject, iTween.Hash(
            "islocal", true,
            "scale", vScale,
            "time", 3.0f + UnityEngine.Random.value * 0.2f,
            "delay", UnityEngine.Random.value * 0.3f,
            "easetype", iTween.EaseType.linear,
            "looptype", iTween.LoopType.pingPong,
            "oncomplete", "onClosed",
            "oncompletetarget", gameObject,
            "oncompleteparams", sp
            ) );
    }

    void    onOpened( UISprite sp )
    {
        // Every sprite's drop calls back here, but only spKA's triggers the event, so the event
        // fires once per Open.
        if ( sp == spKA )
        {
            sceneTitle.Event(SceneTitle.eEvent.LogoOpened, null, null );
        }
    }

    void    onClosed( UISprite sp )
    {
    }



}
