/*
 * Shows a full-screen overlay that fades between clear and black, with an icon and collider on
 * while active. The static Active, ActiveHalf and Deactive only set a flag, creating the single
 * instance from a prefab when none exists. Update notices the flag change, resets the timer, picks
 * a target color and lerps toward it over c_FadeTime seconds.
 */
using UnityEngine;

public class Loading : MonoBehaviour 
{
	private static Loading s_Instance;
	
	private bool m_bActive = false;
	/// <summary>
	/// Last value of m_bActive that Update acted on; a difference between the two starts a fade.
	/// </summary>
	private bool m_bActiveLast = false;
	private MaterialColorSet m_FadeColorSet;
	/// <summary>
	/// Color the fade started from; it takes the target's value only once the lerp reaches it,
	/// which ends the fade.
	/// </summary>
	private Color m_CurrentColor;
	private Color m_TargetColor;
	private UISprite m_Icon;
	private BoxCollider m_BC;
	
	private float m_Time;
	/// <summary>
	/// Overlay alpha while active: 1 for Active, 0.5 for ActiveHalf.
	/// </summary>
	private float m_fAlpha;
	private static bool s_bHiddenIcon = false;
	
	private static string eTAG = "Loading";
	private static float c_FadeTime = 1.0f;
	
	/**
	 * s_bHiddenIcon Set
	 */
	public static bool hiddenIcon { set{ s_bHiddenIcon = value;} }
	
	/** インスタンス生成
	*/
	private static Loading Create()
	{
		if (s_Instance != null) {
			return s_Instance;
		}
		
		// Instantiating runs Awake, which already stores the new component as s_Instance.
		GameObject prefab = ResourceManager.PrefabLoadAndInstantiate (
			def.c_PrefabPath + "Loading", 
			ResourceManager.eGroup.GUI,
			Vector3.zero);
		
		s_Instance = prefab.GetComponent<Loading>();
		s_Instance.m_fAlpha = 1.0f;
		
		return s_Instance;
	}
	
	/**
	* 生成直後の初期化
	*/
	private void Awake()
	{
		if (s_Instance != null) {
			// 存在したら破壊
			Destroy(gameObject);
			return;
		}

		// インスタンスセット
		s_Instance = this;

		// 破壊対象から外す
		DontDestroyOnLoad(gameObject);
	}

	/**
	* 初期化
	*/
	private void Start() 
	{
		// Color
		Transform color = GameUtils.FindTransform("Fade", gameObject.transform, null);
		if (color != null) {
			m_FadeColorSet = color.gameObject.GetComponent<MaterialColorSet>();
			m_FadeColorSet.color = Color.clear;
			m_CurrentColor = Color.clear;
			
			m_TargetColor = Color.clear;
			m_FadeColorSet.Apply();
			
			m_BC = color.GetComponent<BoxCollider>();
			m_BC.enabled = false;
		}
		
		// Icon
		Transform icon = GameUtils.FindTransform("Icon", gameObject.transform, null);
		if (icon != null) {
			m_Icon = icon.gameObject.GetComponent<UISprite>();
			m_Icon.enabled = false;
		}
		
		m_bActiveLast = false;
	}

	/**
	 * 更新
	 */
	private void Update()
	{
		if (m_bActive != m_bActiveLast) {
			if (m_bActive) {
				m_Time = 0;
				m_TargetColor = new Color(0,0,0, m_fAlpha);
				if (!s_bHiddenIcon) {
					m_Icon.enabled = true;
				}
				m_BC.enabled = true;
			} else {
				m_Time = 0;
				m_TargetColor = Color.clear;
				m_Icon.enabled = false;
				m_BC.enabled = false;
			}
			
			m_bActiveLast = m_bActive;
		}
		else {
			m_Time += Time.deltaTime;
		}
		
		// m_Time == 0 forces one Apply on the flip frame. Example going active with c_FadeTime 1:
		// at 0.25 seconds alpha is 0.25; from 1 second on, rate clamps to 1, the color equals the
		// target and applying stops.
		if (!m_TargetColor.Equals(m_CurrentColor) || m_Time == 0) {
			float rate = m_Time / c_FadeTime;
			if (rate >= 1) {
				rate = 1;
			}
			Color c = Color.Lerp(m_CurrentColor, m_TargetColor, rate);
			
			m_FadeColorSet.color = c;
			m_FadeColorSet.Apply();
			
			if (m_TargetColor.Equals(c)) {
				m_CurrentColor = m_TargetColor;
			}
		}
	}
	
	/**
	* フェードが終わっているか
	* @return フェードが終わったらtrue
	*/
	public static bool isFaded() {
		return s_Instance.m_Time >= c_FadeTime;
	}
	
	/**
	 * アクティブ（半透明）
	 */
	public static void ActiveHalf() {
		Active(true);
	}
	
	/**
	 * アクティブ
	 */
	public static void Active() {
		Active(false);
	}

	/**
	 * アクティブ
	 * true:半透明。
	 */
	private static void Active(bool p_bIsHalf=false) {
		TADebug.Log(eTAG, "Active");
		
		// NOTE : Loadingはアロケーション済みでないと動かない
		if (s_Instance == null) {
			Loading.Create();
			
			// Set after Create because Create resets alpha to 1; Start has not run yet, so the
			// first Update sees the flag differ and starts the fade.
			s_Instance.m_bActive = true;
			s_Instance.m_fAlpha = p_bIsHalf ? 0.5f : 1f;
			return;
		}
		
		s_Instance.m_bActive = true;
		s_Instance.m_fAlpha = p_bIsHalf ? 0.5f : 1f;
		// Calling Update directly applies the flip in this frame instead of waiting for the next
		// one; before Start has run, the flip waits for the first frame.
		if (s_Instance.m_FadeColorSet != null) s_Instance.Update();
	}
	
	/**
	 * 離す
	 */
	public static void Deactive() {
		TADebug.Log(eTAG, "Deactive");
		if (s_Instance == null) {
			return;
		}
		
		s_Instance.m_bActive = false;
		if (s_Instance.m_FadeColorSet != null) s_Instance.Update();
	}
}
