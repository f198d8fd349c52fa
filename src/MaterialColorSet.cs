/*
 * Pushes a color into the mesh renderer through a property block and can fade its alpha over time.
 * FadeIn_Start and FadeOut_Start only set the from and to colors; Update lerps between them and
 * calls Apply, and otherwise applies the public color whenever it changes.
 */
using UnityEngine;

public class MaterialColorSet : MonoBehaviour 
{
	public Color color=Color.white;
	
	/**
	 *  @brief 初期化
	 */
	void Start()
	{
		Apply();
	}
	
	/**
	 *  @brief Colorを反映させる
	 *  その１
	 *  accessorは、Materialを複製する。（メモリ使用量が増える）
	 *  sharedMaterialは、Materialに依存するので、非推奨
	 */
	public void Apply()
	{
		// NOTE : Render or Behavior でない限り、コンポーネント取れない
		MeshRenderer mr =  this.gameObject.GetComponent<MeshRenderer>();
		// Without a renderer or material there is nothing to tint, so the whole object is
		// destroyed.
		if (mr == null) {
			Destroy(gameObject);
			return;
		}
		Material mat = mr.material;
		if (mat == null) {
			Destroy(gameObject);
			return;
		}

		// NOTE : materialのプロパティ違いの同名でも設定出来るっぽい。。。
		MaterialPropertyBlock mb = new MaterialPropertyBlock();
		mb.Clear();
		// The same color goes under three property names so a shader using any of them gets it.
		mb.AddColor("_Color", color);
		mb.AddColor("_TextColor", color);
		mb.AddColor("_TintColor", color);
		mr.SetPropertyBlock(mb);
	}

	bool m_bFade = false;
	float m_FadeTime = 0;
	float m_FadeTimeMax = 0;
	Color m_FadeColorFrom, m_FadeColorTo;

	/**
	 * @brief FadeIn開始
	 * @param p_FromColor FadeIn開始時のColor（透明になって終わる）
	 * @param p_fDuration FadeIn時間
	 */
	public void FadeIn_Start(Color p_FromColor, float p_fDuration)
	{
		// フェードイン時間
		m_bFade = true;
		m_FadeTime = 0;
		m_FadeTimeMax = p_fDuration;
		m_FadeColorFrom = p_FromColor;
		m_FadeColorTo = p_FromColor;
		m_FadeColorTo.a = 0.0f;	// 透明で終了
	}

	/**
	 * @brief FadeOut開始
	 * @param p_ToColor FadeOutして終わるColor
	 * @param p_fDuration FadeOut時間
	 */
	public void FadeOut_Start( Color p_ToColor, float p_fDuration )
	{
		// フェードアウト時間
		m_bFade = true;
		m_FadeTime = 0;
		m_FadeTimeMax = p_fDuration;
		m_FadeColorFrom = p_ToColor;
		m_FadeColorTo = p_ToColor;
		m_FadeColorFrom.a = 0.0f;	// 透明から開始
	}

	private Color m_LastColor;

	/**
	 * 更新
	 */
	void Update()
	{
		// フェード中は差分を更新
		if (m_bFade) {
			m_FadeTime += Time.deltaTime;
			if (m_FadeTime >= m_FadeTimeMax) {	// フェード終わり保障
				m_FadeTime = m_FadeTimeMax;
				m_bFade = false;
			}
			
			// Example: duration 2 with 1 second elapsed gives rate 0.5, so alpha is halfway
			// between the two ends.
			float fRate = m_FadeTime/m_FadeTimeMax;
			color = Color.Lerp(m_FadeColorFrom, m_FadeColorTo, fRate);
			Apply();
		}
		// 色が変更されていたら反映
		else if (color != m_LastColor) {
			Apply();
			m_LastColor = color;
		}
	}
}
