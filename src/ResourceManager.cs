using UnityEngine;
using System;
using System.Collections;
using System.IO;
using LitJson;

public class ResourceManager : MonoBehaviour
{
	/// <summary>
	/// Two-level cache: eGroup maps to a table from resource path to the loaded prefab asset.
	/// </summary>
	private static System.Collections.Hashtable s_ResourceGroup = new Hashtable();	// リソースのハッシュグループ
	private static JsonData s_StringTable;
	
	/** the group of resource
	 */
	public enum eGroup
	{
		GUI,
		MONSTER,
		EFFECT
	}
	
	// 開始
	void Start()
	{
		// シーンが移動しても残しておくオブジェクトに設定
		DontDestroyOnLoad( gameObject );
	}

	// 更新
	void Update()
	{
	}

	/**
	 ** グループのハッシュテーブルを得る
	 ** @param groupNo グループ番号
	 ** @return グループのハッシュテーブル
	 */
	private static System.Collections.Hashtable GroupHashtableGet( eGroup groupNo )
	{
		// Creates the group on first access, so every lookup of a group is non-null.
		System.Collections.Hashtable groupTable = null;

		// すでに同じグループが存在したら
		if (s_ResourceGroup.ContainsKey (groupNo)) {
			groupTable = (System.Collections.Hashtable)s_ResourceGroup[groupNo];
		}
		// 見つからなかったら新規作成
		else {
			// 新規のグループ追加
			groupTable = new System.Collections.Hashtable();
			s_ResourceGroup.Add(groupNo, groupTable);
		}

		return groupTable;
	}
	
	/** プレハブロード
	 ** @param prefabName プレハブの名前
	 ** @param groupNo グループ番号
	 ** @return ロードしたプレハブ
	 */
	public static GameObject PrefabLoad( String prefabName, eGroup groupNo)
	{
		// グループのハッシュテーブル読み込み
		System.Collections.Hashtable groupTable = GroupHashtableGet(groupNo);

		GameObject load;
		// すでに同じプレハブが存在したら
		if (groupTable.ContainsKey (prefabName)) {
			load = (GameObject)groupTable [prefabName];
		}
		// 見つからなかったら追加
		else {
			// A failed load caches null under the name, so later calls return null without trying
			// to load again.
			load = (GameObject)Resources.Load (prefabName, typeof(GameObject));
			groupTable.Add (prefabName, load);
		}
		
		return load;
	}

	/** プレハブ読み込んでインスタンス化
	 ** @param prefabName プレハブの名前
	 ** @return プレハブからインスタンス化されたオブジェクト
	 */
	public static GameObject PrefabLoadAndInstantiate( String prefabName, eGroup groupNo, Vector3 pos )
	{
		// プレハブ読み込み
		GameObject prefab = PrefabLoad(prefabName, groupNo);
		
		// プレハブからインスタンス化
		GameObject work = (GameObject) Instantiate (prefab, Vector3.zero, Quaternion.identity);
		work.transform.localPosition = pos;
		
		return work;
	}

	/** プレハブ削除
	 ** @param prefabName プレハブの名前
	 ** @param groupNo グループ番号
	 */
	public static void PrefabDelete(String prefabName, eGroup groupNo)
	{
		// グループのハッシュテーブル読み込み
		System.Collections.Hashtable groupTable = GroupHashtableGet(groupNo);
		
		// すでに同じプレハブが存在したら削除
		if (groupTable.ContainsKey (prefabName)) {
			// Only the cache lets go of the prefab; the engine frees the asset once nothing uses it.
			groupTable.Remove(prefabName);
			Resources.UnloadUnusedAssets();
		}
	}
	/** プレハブ削除
	 ** @param prefab プレハブ
	 */
	public static void PrefabDelete(GameObject prefab )
	{
		foreach ( Hashtable g in s_ResourceGroup.Values )
		{
			if ( g.ContainsValue( prefab ) ) {
				foreach ( DictionaryEntry e in g ) {
					// Compares by reference; the break is needed because a Hashtable cannot be
					// changed while it is being enumerated.
					if ( e.Value == (object)prefab ) {
						g.Remove( e.Key );
						break;
					}
				}
				Resources.UnloadUnusedAssets();
				break;
			}
		}
	}
	
	/** プレハブグループ削除
	 * @param groupNo グループ番号
	 */
	public static void PrefabDeleteGroup( eGroup groupNo )
	{
		// グループのハッシュテーブル読み込み
		System.Collections.Hashtable groupTable = GroupHashtableGet(groupNo);
		
		// The cache lets go of each prefab; the engine frees them once nothing uses them.
		groupTable.Clear();
		s_ResourceGroup.Remove(groupNo);
		Resources.UnloadUnusedAssets();
	}
	
	/** モンスターグループのプレハブを削除
	 */
	public static void PrefabDeleteAll()
	{
		// Only the MONSTER group is freed; GUI and EFFECT stay cached.
		PrefabDeleteGroup(eGroup.MONSTER);
	}
	
	/**テキストデータ読み込み
	* @return 読み込んだ文字列
	*/
	public static string TextLoad( string p_FileName )
	{
		// Returns null when the asset is missing.
		TextAsset txtAsset = (TextAsset)Resources.Load(p_FileName, typeof(TextAsset));
		string str = null;
		if (txtAsset != null) {
			str = txtAsset.text; 
		}
		return str;
	}

	/**オーディオクリップ読み込み
	* @return 読み込んだオーディオ
	*/
	public static AudioClip AudioClipLoad( string p_FileName )
	{
		AudioClip audio = (AudioClip)Resources.Load(p_FileName, typeof(AudioClip));
		return audio;
	}

	/**
	 * ストリーミングアセットからテクスチャ読み込み
	 */
	public static Texture2D PngTextureLoadFromStreamingAssets(string p_FileNameWithoutExt) 
	{
		// Unity: www を使いローカルファイルを読み込む
		// Path.Combine: パス文字列を互換性のあるフォーマットで結合します。
		string path = Path.Combine( Application.streamingAssetsPath, p_FileNameWithoutExt + ".png" );

		// On platforms where streamingAssetsPath is a URL, such as Android jar paths, WWW is used;
		// the texture is taken once the read is done.
		if (path.Contains ("://")) {
			using (WWW www = new WWW(path)) {
				while (!www.isDone) {}
				return www.texture;
			}
		} else {
			// imagedata
			byte[] image = System.IO.File.ReadAllBytes(path);
			
			// texture
			Texture2D tex = new Texture2D(4, 4);
			tex.LoadImage(image);
			
			return tex;
		}
	}

	/**端末の言語設定で切り替える。
	*/
	public static string StringGet(string p_Key)
	{
		// The table is loaded once per run, so a later change of system language is ignored.
		if (s_StringTable == null) {
			GameObject obj = GameObject.Find ("Localization");
			if (obj == null) {
				obj = Localization.instance.gameObject;
			}
			if (obj != null) {
				Localization loc = obj.GetComponent<Localization>();

				System.String languageStr = "UIStrings_jp";
				System.String languagefile = def.c_StringTablePath_Jp;
				SystemLanguage lang = Application.systemLanguage;
				// Every language other than Japanese falls back to English.
				switch(lang) {
				case SystemLanguage.Japanese:	// 日本語
					break;
				default:
					languageStr = "UIStrings_en";
					languagefile = def.c_StringTablePath_En;
					break;
				}
				
				loc.currentLanguage = languageStr;
				String str = TextLoad(languagefile);
				s_StringTable = JsonMapper.ToObject(str);
				
				Debug.Log("Language = " + lang.ToString());
			}
		}
		if (s_StringTable != null) {
			// Throws if the key is absent or the value is not a string.
			System.String ret = (System.String)s_StringTable[p_Key];
			return ret;
		}
		return null;
	}
}
