using UnityEngine;
using System.Collections;

public class SoundHelper : MonoBehaviour
{
	public enum eType {
		TouchStart = 0,	///< タッチ開始
		TouchMove,		///< タッチ中
		TouchEnd,		///< タッチ終了
		Bgm,			///< BGM
		Select,			///< オブジェクト選択
		Selected,		///< オブジェクト選択
		OK,				///< OK
		Cancel,			///< キャンセル
		NG,				///< NG
		Seikai,			///< 正解
	};
	
	// Track numbers by category, for SePlay (track 0 is the BGM's).
	public static class eCategory { public const int System = 1; }

	public AudioClip TouchStart = null;	///< タッチ開始
	public AudioClip TouchMove = null;	///< タッチ中
	public AudioClip TouchEnd = null;	///< タッチ終了
	public AudioClip Bgm = null;		///< BGM
	public AudioClip Select = null;	///< オブジェクト選択
	public AudioClip Selected = null;	///< オブジェクト選択
	public AudioClip OK = null;		///< OK
	public AudioClip Cancel = null;	///< キャンセル
	public AudioClip NG = null;		///< NG
	public AudioClip Seikai = null;	///< 正解
	
	void Awake()
	{
		Debug.Log ("SoundHelper::Awake()");
		
		// Track 0 is reserved for BGM and tracks 1 and up for SE, so at least two AudioSources are
		// needed here.
		m_Tracks = GetComponents<AudioSource>();
		
		// Clips are stored in static tables, so only one SoundHelper per scene should be active.
		m_Clips[eType.TouchStart] = TouchStart;
		m_Clips[eType.TouchMove] = TouchMove;
		m_Clips[eType.TouchEnd] = TouchEnd;
		m_Clips[eType.Bgm] = Bgm;
		m_Clips[eType.Select] = Select;
		m_Clips[eType.Selected] = Selected;
		m_Clips[eType.OK] = OK;
		m_Clips[eType.Cancel] = Cancel;
		m_Clips[eType.NG] = NG;
		m_Clips[eType.Seikai] = Seikai;
	}
	
	void Start()
	{
		Debug.Log ("SoundHelper::Start()");
	}

	void Update()
	{
	}
	
	// =====================================================================================================
	// BGM/SE
	
	static Hashtable m_Clips = new Hashtable();
	static AudioSource[] m_Tracks = null;
	
	static int	s_FindTrack = 0;
	
	/**
	 * 状況に合わせて空いてるトラックを取得する
	 * @param p_nTrackNo トラック番号 0～
	 * @param p_Clip 設定するクリップ
	 * @param p_bMultiplex 多重再生するかどうか
	 */
	public static AudioSource SeTrackGet (int p_nTrackNo, AudioClip p_Clip, bool p_bMultiplex)
	{
		// Lower numbers mean higher AudioSource priority, so a lower track number gets a larger
		// value; with 4 tracks, track 0 gives 132 and track 3 gives 129.
		int nPriority = 128 + (m_Tracks.Length - p_nTrackNo);
		
		// 既に同じトラックに割り当てられてたら
		if (!p_bMultiplex) {
			// Reuses a track that already holds this clip, restarting it instead of layering the
			// same sound.
			for (int i = 1; i < m_Tracks.Length; i++) {
				if (m_Tracks[i].clip == p_Clip) {
					m_Tracks[i].priority = nPriority;
					return m_Tracks[i];
				}
			}
		}
		
		// The start point rotates over 1..Length-1 and skips the BGM track 0.
		s_FindTrack++;
		s_FindTrack %= m_Tracks.Length;
		if (s_FindTrack == 0) {
			s_FindTrack++;
		}
		
		int nFind = s_FindTrack;
		int np = nFind;
		
		// 空いてるトラック
		for (int i = 1; i < m_Tracks.Length; i++) {
			// First pass takes an idle track.
			if (!m_Tracks[np].isPlaying) {
				m_Tracks[np].priority = nPriority;
				return m_Tracks[np];
			}
			np++;
			np %= m_Tracks.Length;
			if (np == 0) {
				np++;
			}
		}
		
		np = nFind;
		// より優先度が低いトラック
		for (int i = 1; i < m_Tracks.Length; i++) {
			// Second pass steals a busy track whose sound is less important than the new one.
			if (m_Tracks[np].priority > nPriority) {
				m_Tracks[np].Stop();
				m_Tracks[np].priority = nPriority;
				return m_Tracks[np];
			}
			np++;
			np %= m_Tracks.Length;
			if (np == 0) {
				np++;
			}
		}
		
		np = nFind;
		// 同列の優先度のトラック
		for (int i = 1; i < m_Tracks.Length; i++) {
			// Third pass steals a track of equal importance.
			if (m_Tracks[np].priority == nPriority) {
				m_Tracks[np].Stop();
				m_Tracks[np].priority = nPriority;
				return m_Tracks[np];
			}
			np++;
			np %= m_Tracks.Length;
			if (np == 0) {
				np++;
			}
		}
		
		// なかったら 一番最初のトラック
		m_Tracks[1].Stop();
		m_Tracks[1].priority = nPriority;
		return m_Tracks[1];
	}
	
	/**
	 * BGM用のトラックを取得する
	 */
	public static AudioSource BgmTrackGet ()
	{
		// BGM用トラック
		return m_Tracks[0];
	}
	
	/** 停止
	*/
	public static void StopAll ()
	{
		BgmStop();
		SeStop();
	}
	
	/**
	 * SE再生
	 * @param 再生するトラック番号
	 * @param p_No GD.eSE 再生したい効果音
	 */
	public static void SePlay ( int p_nTrackNo, eType p_No )
	{
		SePlay( p_nTrackNo, p_No, 1.0f, false );
	}

	/**
	 * SE再生
	 * @param p_No GD.eSE 再生したい効果音
	 * @param p_Pitch ピッチ(1.0f)
	 */
	public static void SePlay ( int p_nTrackNo, eType p_No, float p_Pitch )
	{
		SePlay( p_nTrackNo, p_No, p_Pitch, false );
	}

	/**
	 * SE再生
	 * @param 再生するトラック番号
	 * @param p_No GD.eSE 再生したい効果音
	 * @param p_Pitch ピッチ(1.0f)
	 * @param p_bMultiplex 多重再生するかどうか
	 */
	public static void SePlay ( int p_nTrackNo, eType p_No, float p_Pitch, bool p_bMultiplex )
	{
		// A missing clip is found before a track is taken, so no playing sound is stopped for it.
		if ((AudioClip)m_Clips [p_No] == null) {
			Debug.LogError ("SePlay Error. AudioCLip is null");
			return;
		}
		// 再生するトラック番号取得
		AudioSource Track = SeTrackGet( p_nTrackNo, (AudioClip)m_Clips [p_No], p_bMultiplex );
		
		// 該当クリップをセット
		Track.clip = (AudioClip)m_Clips [p_No];
		Track.loop = false;
		Track.pitch = p_Pitch;

		// 最後に再生
		Track.Play ();
	}
	
	/** 停止
	 */
	public static void SeStop()
	{
		// 0番目のトラック以外をストップ
		for (int i = 1; i < m_Tracks.Length; i++) {
			if (m_Tracks[i] != null) {
				m_Tracks[i].Stop();
			}
		}
	}

	/**
	 * BGM再生
	 * @param p_No GD.eBGM 再生したいBGM
	 */
	public static void BgmPlay ( eType p_No )
	{
		BgmPlay( p_No, true );
	}

	/**
	 * BGM再生
	 * @param p_No GD.eBGM 再生したいBGM
	 * @param p_Loop ループ指定
	 */
	public static void BgmPlay ( eType p_No, bool p_Loop )
	{
		// 優先度
		AudioSource Track = BgmTrackGet();
		
		// 該当クリップをセット
		if (Track.clip != (AudioClip)m_Clips [p_No]) {
			Track.clip = (AudioClip)m_Clips [p_No];
			if (Track.clip == null) {
				Debug.LogError ("SePlay Error. AudioCLip is null");
				return;
			}
		}
		Track.priority = 128;
		Track.loop = p_Loop;
		
		// bgmは再生しっぱなしのケースがほとんど。同じBGMはとりあえず再生し続ける。
		if (!Track.isPlaying) {
			Track.Play ();
		}
	}
	
	/**BGMを止める
	 */
	public static void BgmStop()
	{
		// とりあえず0番目のトラックしか使わないので、それだけ止まればいいことにする
		AudioSource Track = BgmTrackGet();
		if (Track != null) {
			Track.Stop();
		}
	}

	/** ワンショット用 リソースから読み込んで再生
	* @param p_AudioClipName リソースから読み込むパス付き名前
	* @return 返却秒数。
	*/
	public static float SePlayOneShot( string p_AudioClipName )
	{
		// 敵のサウンドは全部明るい奴10けど00.mp3が入ってる前提
		if(p_AudioClipName.StartsWith("jg")) {
			// Replaces every "jg" in the name, not just the prefix.
			p_AudioClipName = p_AudioClipName.Replace("jg", "eg");
		}

		AudioClip audioClip = ResourceManager.AudioClipLoad (def.c_AudioClipPath + p_AudioClipName);
		if (audioClip == null) {
			return 0.0f;
		}

		return SePlayOneShot (audioClip);
	}

	/** ワンショット用
	* @param p_AudioClip 再生したいAudioClip
	* @return 返却秒数。
	*/
	public static float SePlayOneShot( AudioClip p_AudioClip )
	{
		// Track number 0 gives the highest SE priority; a null clip with multiplex true always
		// goes through the rotation.
		AudioSource audioSource = SeTrackGet (0, null, true);
		if (audioSource == null) {
			return 0.0f;
		}
		audioSource.PlayOneShot (p_AudioClip);
		// Returns the clip length in seconds at pitch 1; the pitch of the track is not taken into
		// account.
		return p_AudioClip.length;
	}
}
