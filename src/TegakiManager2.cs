/*
 * Turns touch or mouse input into handwriting strokes for a HandReconManager and checks the
 * recognised text against a target string or character. Awake creates the manager; its callback
 * sets the screen resolution, a category filter chosen from mode, and the screen camera, then
 * marks the component initialized. Update does nothing until both enable and initialized are true.
 * Each frame it reduces input to a begin, move or end event and feeds the recognizer in
 * recognition coordinates. In EveryChar mode, the end of a stroke starts a short countdown; if no
 * new stroke begins first, AutoRecon_Exec requests recognition and waits for onReconEnd, which
 * reports through the registered delegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TegakiManager2 : MonoBehaviour
{

    //------------------------------------------------------------------
    // OnCreated
    public delegate void OnCreated();
    /// <summary>
    /// Each delegate below is set through a write-only property that replaces any earlier handler;
    /// a null handler means that event is skipped.
    /// </summary>
    private OnCreated m_OnCreated;
    public OnCreated onCreated
    {
        set { m_OnCreated = value; }
    }


    //------------------------------------------------------------------
    // OnRecognizeError
    public delegate void OnRecognizeError(string p_ErrorMessage);
    private OnRecognizeError m_OnRecognizeError;
    public OnRecognizeError onRecognizeError
    {
        set { m_OnRecognizeError = value; }
    }

    //------------------------------------------------------------------
    // OnRecognized
    public delegate void OnRecognized(string p_Str);
    private OnRecognized m_OnRecognized;
    public OnRecognized onRecognized
    {
        set { m_OnRecognized = value; }
    }


    //------------------------------------------------------------------
    // OnRecognizedSingle
    public delegate void OnRecognizedSingle(int p_nIndex, char p_Ch);
    private OnRecognizedSingle m_OnRecognizedSingle;
    public OnRecognizedSingle onRecognizedSingle
    {
        set { m_OnRecognizedSingle = value; }
    }


    //------------------------------------------------------------------
    // OnTouch
    public delegate void OnTouch(int p_nTouchStatus, Vector2 p_MousePos);
    private OnTouch m_OnTouch;
    public OnTouch onTouch
    {
        set { m_OnTouch = value; }
    }


    //------------------------------------------------------------------

    public Camera screenCamera;
    public Camera tegakiCamera;

    public HandReconManager handReconManager;
    public UILabel dbgLabel;

    public UILabel dbgLastLabel;

    private bool m_bInitialized = false;
    public bool initialized
    {
        get { return m_bInitialized; }
    }

    /// <summary>
    /// True from an accepted begin until the matching end or Reset. Moves and ends are ignored
    /// while it is false, so events from outside the input areas never reach the recognizer.
    /// </summary>
    private bool m_bTouchStarted = false;		// イベント網羅するのでここはフラグ

    // タッチカーソル関連
    private Vector3 m_PosLast;
    /// <summary>
    /// Last point sent to the recognizer, in recognition coordinates; move handling fills gaps from
    /// here.
    /// </summary>
    private Vector3 m_ReconPosLast;

    /// <summary>
    /// fingerId of the touch being followed in EveryChar mode, or -1 when no finger is followed.
    /// </summary>
    private int m_nCurrentTouchID = -1;
    private Vector3 m_LastMousePos;

    /// <summary>
    /// Index of the character, and of its bounding box, expected next. It rises after each accepted
    /// character in Word or Free sub-mode.
    /// </summary>
    private int m_nCurrentInputAreaNo = 0;

    private GameObject m_Obj;


    //----------------------------------------------

    private string m_TargetString;
    public string targetString
    {
        get { return m_TargetString; }
        set { m_TargetString = value; }
    }

    private char m_TargetChar;
    public char targetChar
    {
        get { return m_TargetChar; }
        set { m_TargetChar = value; }
    }

    /// <summary>
    /// Input areas in recognition coordinates (origin top-left unless ReverseMode applies). Callers
    /// fill the list through boundingBoxes; BoundingBoxSet does not add to it.
    /// </summary>
    private List<Rect> m_BoudingBoxes = new List<Rect>();
    public List<Rect> boundingBoxes
    {
        get { return m_BoudingBoxes; }
    }

    public enum eReconMode
    {
        AllChar,
        EveryChar,
    }

    /// <summary>
    /// AllChar recognises the whole written string in one pass; EveryChar recognises one character
    /// after each pause and matches it against the target.
    /// </summary>
    private eReconMode m_ReconMode = eReconMode.EveryChar;
    public eReconMode reconMode
    {
        get { return m_ReconMode; }
        set { m_ReconMode = value; }
    }

    /// <summary>
    /// Read by the creation callback in Awake to choose the recognizer's category filter, so it
    /// must be set before that callback runs.
    /// </summary>
    private def.eMode m_Mode;
    public def.eMode mode
    {
        get { return m_Mode; }
        set { m_Mode = value; }
    }

    private def.eSubMode m_SubMode;
    public def.eSubMode subMode
    {
        get { return m_SubMode; }
        set { m_SubMode = value; }
    }
    //----------------------------------------------

    private static float c_AutoReconTime = 0.5f;

    /// <summary>
    /// Seconds left before automatic recognition. Zero means no countdown is running.
    /// </summary>
    private float m_fAutoReconTime;

    /// <summary>
    /// Defaults to false, so input is ignored until a caller enables the component.
    /// </summary>
    private bool m_bEnable;

    public bool enable
    {
        get { return m_bEnable; }
        set
        {
            if (m_bEnable != value)
            {
                m_bEnable = value;
            }
        }
    }

    //----------------------------------------------

    static string eTAG = "TegakiManager2";

    void Awake()
    {

        Debug.Log("TegakiManager2::Awake()");

        m_bInitialized = false;

        // The lambda runs when the manager reports it has been created. Everything that touches
        // handReconManager, including ResetAll, is deferred to it, and m_bInitialized is only set
        // at its end.
        handReconManager = HandReconManager.CreateManager(() =>
        {
            Debug.Log("TegakiManager2::CreateManager()");
            handReconManager.resolutionSet(Screen.width, Screen.height);

            bool bAlpha = false;
            if (m_Mode == def.eMode.AlphabetL || m_Mode == def.eMode.AlphabetS)
                bAlpha = true;

            // The Kanji mode switches on two filter categories at once, and both symbol categories
            // stay off in every mode.
            handReconManager.setCategoryFilter(
                    m_Mode == def.eMode.Hiragana,	// ひらがな
                    m_Mode == def.eMode.Katakana,	// カタカナ
                    bAlpha,		// アルファベットをふくむ
                    m_Mode == def.eMode.Kanji,		// 漢字
                    m_Mode == def.eMode.Kanji,		// 漢字
                    m_Mode == def.eMode.Number,		// 数字
                    false,		// 記号
                    false,		// 記号
                    false);


            AutoScreenSize autoScreenSize = screenCamera.GetComponent<AutoScreenSize>();
            autoScreenSize.screenHeight = Screen.height;

            Debug.Log("TegakiManager2::Start() A");
            // Places the screen camera at (W/2, −H/2, 0); at 1024x768 that is (512, −384, 0).
            // Integer division drops half a pixel on odd sizes.
            screenCamera.transform.localPosition = new Vector3(Screen.width / 2, -Screen.height / 2, 0.0f);

            Debug.Log("TegakiManager2::Start() B");

            ResetAll();

            if (m_OnCreated != null)
                m_OnCreated();

            Debug.Log("TegakiManager2::Start() G");
            m_bInitialized = true;
            m_bTouchStarted = false;

            Debug.Log("TegakiManager2::CreateManager() End");
        }
        );

        Debug.Log("TegakiManager2::Awake() End");
    }

    void Start()
    {
        m_nCurrentTouchID = -1;
    }

    void Update()
    {
        if (m_bEnable == false)
            return;

        if (m_bInitialized == false)
            return;

        bool bInput = false;
        bool bEveryTouch_TouchBegan = false;
        bool bEveryTouch_TouchMoved = false;
        bool bEveryTouch_TouchEnded = false;

        Vector3 vec3MousePos = Vector3.zero;
        Vector3 vec3ReconPos = Vector3.zero;
        Vector3 vec3MousePosForInput = Input.mousePosition;


        // In EveryChar mode one finger is followed by fingerId. Other fingers, and touches outside
        // the current input area, do not start a stroke.
        if (m_ReconMode == eReconMode.EveryChar)
        {
            // 一文字ずつの認識はイベントを網羅する

            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                int nBeforeTouchID = m_nCurrentTouchID;

                int nDecideTouchID = -1;

                // With no finger followed, the first touch whose recognition position lies in the
                // current area is chosen. Touches outside every box (-1) or in another area are
                // skipped.
                if (m_nCurrentTouchID == -1)
                {

                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        touch = Input.GetTouch(i);

                        Debug.Log("Touch[" + i + "] = " + touch.fingerId + " / " + touch.position.ToString());

                        Vector2 vec2ReconPos = Pos_ConvReconPos(touch.position);
                        int nCurrentInputAreaNo = InputAreaNo_Get(vec2ReconPos);

                        Debug.Log("ReconPos = " + vec2ReconPos.x + ", " + vec2ReconPos.y + ", Area=" + nCurrentInputAreaNo + "/" + m_nCurrentInputAreaNo);

                        // -1 : 認識範囲からみてタッチしてる所が範囲外
                        // それ以外 : 認識範囲内
                        if (nCurrentInputAreaNo == -1)
                            continue;

                        // 今から認識しようとしたところと相違ないか？
                        if (nCurrentInputAreaNo == m_nCurrentInputAreaNo)
                        {
                            nDecideTouchID = touch.fingerId;
                            m_nCurrentTouchID = nDecideTouchID;
                            break;
                        }

                    }
                }
                else
                {
                    // Searches this frame's touches for the followed finger; if it is absent,
                    // nDecideTouchID stays -1.
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        touch = Input.GetTouch(i);

                        if (touch.fingerId == m_nCurrentTouchID)
                        {
                            nDecideTouchID = m_nCurrentTouchID;
                            break;
                        }
                    }
                }


                if (m_nCurrentTouchID != -1)
                {
                    bInput = true;

                    // The followed finger vanished without an Ended phase, so an end is made up at
                    // the last known position.
                    if (nDecideTouchID == -1)
                    {
                        bEveryTouch_TouchEnded = true;
                        vec3MousePosForInput = m_LastMousePos;
                        m_nCurrentTouchID = -1;
                    }
                    else
                    {
                        vec3MousePosForInput.x = touch.position.x;
                        vec3MousePosForInput.y = touch.position.y;

                        // A finger becomes a stroke on the first frame it is chosen, whatever its
                        // phase. A finger that was already down and slides into the area starts
                        // writing there.
                        if (nBeforeTouchID == -1)
                        {
                            bEveryTouch_TouchBegan = true;
                        }
                        else
                        {
                            switch (touch.phase)
                            {
                                case TouchPhase.Began:
                                    {
                                        bEveryTouch_TouchBegan = true;
                                    }
                                    break;

                                case TouchPhase.Moved:
                                // Stationary counts as a move, so the recognizer receives the
                                // current point every frame the finger is held.
                                case TouchPhase.Stationary:
                                    {
                                        bEveryTouch_TouchMoved = true;

                                    }
                                    break;

                                case TouchPhase.Canceled:
                                case TouchPhase.Ended:
                                    {
                                        bEveryTouch_TouchEnded = true;
                                        m_nCurrentTouchID = -1;
                                    }
                                    break;
                            }
                        }
                    }

                }

            }
            else
            {
                // All touches are gone while a finger was still followed, so the stroke is ended
                // at the last position.
                if (m_nCurrentTouchID != -1)
                {
                    bInput = true;

                    bEveryTouch_TouchEnded = true;
                    vec3MousePosForInput = m_LastMousePos;
                    m_nCurrentTouchID = -1;
                }
            }



        }
        else
        {
            // AllChar mode reads touch 0 directly and uses its phase as the event, with no area or
            // finger filtering.
            if (Input.touchCount > 0)
            {
                bInput = true;
                {
                    Touch touch = Input.GetTouch(0);

                    vec3MousePosForInput.x = touch.position.x;
                    vec3MousePosForInput.y = touch.position.y;

                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            bEveryTouch_TouchBegan = true;
                            break;

                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            bEveryTouch_TouchMoved = true;
                            break;

                        case TouchPhase.Canceled:
                        case TouchPhase.Ended:
                            bEveryTouch_TouchEnded = true;
                            break;
                    }
                }

            }
        }

        // The mouse fallback runs only when no touch was taken and none exist. It uses
        // Input.mousePosition, which was loaded into vec3MousePosForInput at the start.
        if (bInput == false && Input.touchCount == 0)
        {
            // マウスマウスボタン
            if (Input.GetMouseButton(0))	// 押されてる
            {
                if (Input.GetMouseButtonDown(0))		// 押された瞬間
                {
                    bEveryTouch_TouchBegan = true;
                }
                else
                {
                    bEveryTouch_TouchMoved = true;
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))		// 開放された瞬間
                {
                    bEveryTouch_TouchEnded = true;
                }
            }
        }

        if ((bEveryTouch_TouchBegan == true) || (bEveryTouch_TouchMoved == true) || (bEveryTouch_TouchEnded == true))
        {
            Ray ray = tegakiCamera.ScreenPointToRay(vec3MousePosForInput);

            RaycastHit hit;
            // If the ray first hits some other collider, such as a UI button over the writing
            // area, this frame's begin or move is dropped; an end still ends the stroke.
            if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity) &&
                    (hit.collider != gameObject.collider))
            {
                bEveryTouch_TouchMoved = bEveryTouch_TouchBegan = false;
            }
        }


        vec3ReconPos = Pos_ConvReconPos(vec3MousePosForInput);
        vec3MousePos = Pos_ConvCameraPos(vec3MousePosForInput);
        // Kept so a later made-up end can use this frame's position.
        m_LastMousePos = vec3MousePosForInput;

        //------------------------------------------------

        if (bEveryTouch_TouchBegan == true)
        {
            if (m_bTouchStarted == false)
            {
                int nInputAreaNo = InputAreaNo_Get(vec3ReconPos);
                // Any box is accepted here. Touches in EveryChar mode were already limited to the
                // current area, but mouse input is not.
                if (nInputAreaNo != -1)
                {
                    if (m_ReconMode == eReconMode.EveryChar)
                    {
                        // A new stroke cancels a pending or running recognition, so strokes made
                        // within the pause become one character.
                        StopCoroutine("AutoRecon_Exec");
                        m_fAutoReconTime = 0;
                    }

                    SoundHelper.BgmPlay(SoundHelper.eType.TouchStart, true);

                    m_bTouchStarted = true;

                    handReconManager.touchStart(vec3ReconPos.x, vec3ReconPos.y);
                    m_PosLast = vec3MousePos;
                    m_ReconPosLast = vec3ReconPos;

                    if (m_OnTouch != null)
                        m_OnTouch(1, vec3MousePosForInput);		// 「１」タッチ開始 / 「０」推移 / 「－１」終了
                }
            }


        }
        else if (bEveryTouch_TouchMoved == true)
        {
            if (m_bTouchStarted == true)
            {
                // Fills long jumps with evenly spaced points, end points excluded. Example:
                // (100,100) to (100,120) gives dist 20 and nLoop 10; a = (i+1)/11 places points
                // about 1.82 px apart, from 101.8 to 118.2, and 120 is sent after the loop. Jumps
                // under 10 get no extra points.
                float dist = Vector3.Distance(m_ReconPosLast, vec3ReconPos);
                if (dist >= 10)
                {
                    int nLoop = (int)(dist / 2);
                    for (int i = 0; i < nLoop; ++i)
                    {
                        float a = 1.0f / (nLoop + 1) * (i + 1);
                        Vector3 vec3 = m_ReconPosLast + (vec3ReconPos - m_ReconPosLast) * a;
                        handReconManager.touchMove(vec3.x, vec3.y);
                    }
                }

                m_PosLast = vec3MousePos;
                m_ReconPosLast = vec3ReconPos;

                handReconManager.touchMove(vec3ReconPos.x, vec3ReconPos.y);

                if (m_OnTouch != null)
                    m_OnTouch(0, vec3MousePosForInput);		// 「１」タッチ開始 / 「０」推移 / 「－１」終了
            }
        }
        else if (bEveryTouch_TouchEnded == true)
        {
            if (m_bTouchStarted == true)
            {
                Debug.Log("Mouse Touch End " + vec3ReconPos.x + ", " + vec3ReconPos.y);

                handReconManager.touchEnd();
                m_bTouchStarted = false;
                SoundHelper.BgmStop();

                if (m_ReconMode == eReconMode.EveryChar)
                {
                    // Starts the 0.5 s countdown. At 30 fps that is about 15 frames of Update
                    // before AutoRecon_Exec starts.
                    m_fAutoReconTime = c_AutoReconTime;
                }

                if (m_OnTouch != null)
                    m_OnTouch(-1, vec3MousePosForInput);		// 「１」タッチ開始 / 「０」推移 / 「－１」終了
            }
        }

        if (m_ReconMode == eReconMode.EveryChar)
        {
            if (m_fAutoReconTime > 0)
            {
                // Once it reaches zero or below, the timer is set to exactly zero so the coroutine
                // starts only once per countdown.
                m_fAutoReconTime -= Time.deltaTime;
                if (m_fAutoReconTime <= 0)
                {
                    m_fAutoReconTime = 0;
                    StartCoroutine("AutoRecon_Exec");
                }
            }
        }
    }

    //------------------------------------------------------------------

    private bool m_bRecognized;
    private string m_ReconStr;

    /// <summary>
    /// Runs one recognition and waits each frame until onReconEnd sets m_bRecognized. A match,
    /// exact or by SameCharTable, reports the area; in Word or Free mode it advances to the next
    /// area and reports the whole string after the last one.
    /// </summary>
    private IEnumerator AutoRecon_Exec()
    {
        m_bRecognized = false;
        m_ReconStr = null;

        ReconStart();

        while (m_bRecognized == false)
            yield return 0;

        // A null or blank result means no match, so the area index is not advanced.
        if (string.IsNullOrEmpty(m_ReconStr))
            yield break;

        // Only the first recognised character is compared.
        char ReconChar = m_ReconStr[0];

        char charTarget;
        // The One sub-mode checks m_TargetChar; other sub-modes index m_TargetString by the
        // current area.
        if (m_SubMode == def.eSubMode.One)
            charTarget = m_TargetChar;
        else
            charTarget = m_TargetString[m_nCurrentInputAreaNo];

        if (charTarget == ReconChar || SameCharTable.isSame(ReconChar, charTarget) == true)
        {
            if (m_OnRecognizedSingle != null)
                m_OnRecognizedSingle(m_nCurrentInputAreaNo, charTarget);

            // In the One sub-mode a single match completes the task and m_TargetString is reported
            // without moving the area index.
            if (m_SubMode == def.eSubMode.One)
            {
                if (m_OnRecognized != null)
                    m_OnRecognized(m_TargetString);
            }
            else
            {
                ++m_nCurrentInputAreaNo;
                // The whole string is reported only when the index reaches exactly its length,
                // after its last character matches.
                if (m_nCurrentInputAreaNo == m_TargetString.Length)
                {
                    if (m_OnRecognized != null)
                        m_OnRecognized(m_TargetString);
                }
            }

        }
    }


    //------------------------------------------------------------------

    public int InputAreaNo_Get(Vector2 screenPos)
    {
        int nRet = -1;

        // With no boxes, the whole screen counts as area 0.
        if (m_BoudingBoxes.Count == 0)
            return 0;

        for (int i = 0; i < m_BoudingBoxes.Count; ++i)
        {
            if (m_BoudingBoxes[i].Contains(screenPos) == true)
            {
                // A single box in the One sub-mode stands for whichever character is current, so
                // the current index is returned instead of 0.
                if (m_BoudingBoxes.Count == 1 && m_SubMode == def.eSubMode.One)
                    return m_nCurrentInputAreaNo;

                // Returns the index of the first box containing the point, so earlier boxes win
                // where boxes overlap.
                return i;
            }
        }

        return nRet;
    }

    //------------------------------------------------------------------

    public Vector2 Pos_ConvReconPos(Vector2 screenPos, bool bEnableReverse = true)
    {
        Vector2 vRet;

        // Normal mode flips y to a top-left origin: at a height of 768, (100, 700) becomes (100,
        // 68). Reverse mode mirrors x and keeps y: at a width of 1024, (100, 700) becomes (924,
        // 700).
        if (ReverseMode.isReverse && bEnableReverse)
            vRet = new Vector3(Screen.width - screenPos.x, screenPos.y);
        else
            vRet = new Vector3(screenPos.x, Screen.height - screenPos.y);

        return vRet;
    }

    public Vector3 Pos_ConvReconPos(Vector3 screenPos, bool bEnableReverse = true)
    {
        Vector3 vRet;

        // Same mapping as the Vector2 overload; z is dropped and comes back as 0.
        if (ReverseMode.isReverse && bEnableReverse)
            vRet = new Vector3(Screen.width - screenPos.x, screenPos.y);
        else
            vRet = new Vector3(screenPos.x, Screen.height - screenPos.y);

        return vRet;
    }

    public Rect Pos_ConvReconPos(Rect screenRect, bool bEnableReverse = true)
    {
        // Moves only the rect's x or y corner value by the same mapping; width and height are
        // kept.
        if (ReverseMode.isReverse && bEnableReverse)
        {
            screenRect.x = Screen.width - screenRect.x;
            screenRect.y = screenRect.y;

        }
        else
        {
            screenRect.x = screenRect.x;
            screenRect.y = Screen.height - screenRect.y;
        }

        return screenRect;
    }

    public Vector3 Pos_ConvCameraPos(Vector3 screenPos)
    {
        // The input z is used as the distance from the camera; positions built here carry z 0.
        return tegakiCamera.ScreenToWorldPoint(screenPos);
    }

    public Rect Pos_ConvCameraPos(Rect screenRect)
    {
        Vector3 vec3Origin = new Vector3(screenRect.x, screenRect.y, 0);
        Vector3 vec3Size = new Vector3(screenRect.width, screenRect.height, 0);

        // Origin and size are each passed through ScreenToWorldPoint as points, and the results
        // are written back into the rect.
        Vector3 vec3OriginWorld = tegakiCamera.ScreenToWorldPoint(vec3Origin);
        Vector3 vec3SizeWorld = tegakiCamera.ScreenToWorldPoint(vec3Size);

        screenRect.x = vec3OriginWorld.x;
        screenRect.y = vec3OriginWorld.y;
        screenRect.width = vec3SizeWorld.x;
        screenRect.height = vec3SizeWorld.y;

        return screenRect;
    }

    //------------------------------------------------------------------

    public void BoundingBoxSet(List<Rect> p_Bounds)
    {

        Debug.Log("BoundingBoxSet() " + p_Bounds.Count);

        foreach (Rect rect in p_Bounds)
        {
            // Each rect is sent to the recognizer with its values cast to int, which truncates
            // toward zero (10.7 becomes 10).
            handReconManager.addBoundingBox((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
        }

    }


    //------------------------------------------------------------------

    public void ReconStart()
    {

        Debug.Log("onReconStart()");

        if (dbgLabel != null)
            dbgLabel.text = "-- 認識中 --";

        // Passes true here and names onReconEnd as the method that receives the result.
        handReconManager.recognizeStart(true, gameObject, "onReconEnd");
    }

    public void onReconEnd(string result)
    {

        Debug.Log("onReconEnd() " + result);

        // 認識出来ないのでエラー
        if (result == null || result.Length == 0)
        {
            if (m_OnRecognizeError != null)
                m_OnRecognizeError("Error");
            return;
        }

        // JSON化
        LitJson.JsonData JsonObj = LitJson.JsonMapper.ToObject(result);

        Debug.Log("=================================");
        Debug.Log("Count=" + JsonObj.Count);

        string strMain;
        // The result is JSON whose STRING field holds the main candidate; surrounding whitespace
        // is trimmed before comparison.
        strMain = (string)JsonObj["STRING"];		// メイン候補
        strMain = strMain.Trim();

        LitJson.JsonData jsonCandidates = null;

        // CANDIDATES holds one entry per position, each with chars as integer code points and
        // scores. The block only logs them, and any exception is swallowed. If the CANDIDATES
        // lookup itself throws, jsonCandidates stays null and the candidate checks below are
        // skipped.
        try
        {
            jsonCandidates = JsonObj["CANDIDATES"];
            if (jsonCandidates != null)
            {
                for (int i = 0; i < jsonCandidates.Count; ++i)
                {
                    LitJson.JsonData jsonCandidate = jsonCandidates[i];

                    LitJson.JsonData jsonChar = jsonCandidate["chars"];
                    LitJson.JsonData jsonScore = jsonCandidate["scores"];

                    Debug.Log("=================================");
                    Debug.Log("[" + i + "]=" + jsonChar.Count + ", " + jsonScore.Count);

                    for (int j = 0; j < jsonChar.Count; ++j)
                    {
                        Debug.Log("  ch[" + j + "]=" + (char)(int)jsonChar[j]);
                    }

                    for (int j = 0; j < jsonScore.Count; ++j)
                    {
                        Debug.Log("  sc[" + j + "]=" + (double)jsonScore[j]);
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }



        // The config setting becomes how many top candidate characters are checked: 0 gives 5, 1
        // gives 3 and 2 gives 1. A higher setting is stricter.
        int nHanteiLevel = 2 - Config.IntGet(Config.eProperty.nHanteiLevel);
        nHanteiLevel = nHanteiLevel * 2 + 1;

        // 単体ひらがな入力は幾つかの候補から重複してあるものを探して文字を決め打ちする
        if (m_ReconMode == eReconMode.AllChar)
        {
            // Rebuilds the string position by position. It stops at the shortest of the main
            // string, the target and the candidate list, so a main string "abc" against a target
            // "ab" yields two characters. At a mismatched position, the first nHanteiLevel chars
            // of that position's candidates are checked with SameCharTable, and on a hit the
            // target character is used.
            if (strMain.Equals(m_TargetString) == false && jsonCandidates != null)
            {
                string strDecChar = string.Empty;
                for (int i = 0; i < strMain.Length; ++i)
                {
                    if (i >= m_TargetString.Length)
                        break;

                    if (i >= jsonCandidates.Count)
                        break;

                    LitJson.JsonData jsonCandidate = jsonCandidates[i];

                    LitJson.JsonData jsonChar = jsonCandidate["chars"];
                    LitJson.JsonData jsonScore = jsonCandidate["scores"];

                    if (strMain[i] != m_TargetString[i])
                    {
                        char ch = strMain[i];
                        for (int j = 0; j < jsonChar.Count; ++j)
                        {
                            if (j >= nHanteiLevel)
                                break;

                            if (SameCharTable.isSame(m_TargetString[i], (char)(int)jsonChar[j]) == true)
                            {
                                ch = m_TargetString[i];
                                break;
                            }
                        }
                        strDecChar += ch;
                    }
                    else
                    {
                        strDecChar += strMain[i];
                    }

                }

                strMain = strDecChar;
            }


            // This branch reports through onRecognized and does not set m_bRecognized;
            // AutoRecon_Exec is only started from the EveryChar countdown.
            if (m_OnRecognized != null)
                m_OnRecognized(strMain);	// メイン候補を文字列として返送
        }

        else
        {
            // Once every character has been matched, later results are ignored.
            if (m_nCurrentInputAreaNo >= m_TargetString.Length)
                return;

            char charTarget = m_TargetString[m_nCurrentInputAreaNo];

            Debug.Log("TargetChar = " + charTarget + " / " + strMain + ", HanteiLevel=" + nHanteiLevel);

            // On a mismatch, only the first candidate entry is searched, and a hit replaces the
            // whole result with the target character.
            if ((strMain.Length == 0 || strMain[0] != charTarget) && jsonCandidates != null)
            {
                LitJson.JsonData jsonCandidate = jsonCandidates[0];

                LitJson.JsonData jsonChar = jsonCandidate["chars"];
                LitJson.JsonData jsonScore = jsonCandidate["scores"];

                for (int j = 0; j < jsonChar.Count; ++j)
                {
                    if (j >= nHanteiLevel)
                        break;

                    Debug.Log("CandidateChar[" + j + "] = " + (char)(int)jsonChar[j]);

                    if (SameCharTable.isSame(charTarget, (char)(int)jsonChar[j]) == true)
                    {
                        strMain = charTarget.ToString();
                        break;
                    }
                }
            }


            // Setting these two fields releases the wait loop in AutoRecon_Exec, which then
            // compares m_ReconStr.
            m_ReconStr = strMain;
            m_bRecognized = true;
        }

        if (dbgLabel != null)
        {
            if (strMain.Length == 0)
                dbgLabel.text = "-- 認識結果が得られませんでした --";
            else
                dbgLabel.text = strMain;
        }

    }

    public void onReconClear(GameObject sender)
    {

        Debug.Log("onReconClear()");
        Reset();
    }

    public void ResetAll()
    {
        Debug.Log("TegakiManager2::ResetAll()");

        // Sets the area index back to the first character; Reset alone keeps it.
        m_nCurrentInputAreaNo = 0;
        Reset();
    }

    public void startCharIndexSet(int p_nIndex)
    {
        // -1 leaves the current index unchanged.
        if (p_nIndex != -1)
            m_nCurrentInputAreaNo = p_nIndex;
    }

    public void Reset()
    {
        Debug.Log("TegakiManager2::Reset()");
        // Clears the recognizer's ink, cancels any countdown or running recognition and drops the
        // stroke flag, so the next begin starts fresh.
        handReconManager.clear();

        m_fAutoReconTime = 0;
        m_bTouchStarted = false;
        SoundHelper.BgmStop();

        StopCoroutine("AutoRecon_Exec");

        Debug.Log("TegakiManager2::Reset() End");

        if (dbgLabel != null)
        {
            dbgLastLabel.text = dbgLabel.text;
            dbgLabel.text = "-----";
        }
    }
}
