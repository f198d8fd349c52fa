using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// 
/// アセットの非同期ロード
/// 
/// ＊利用手順：
/// １．引数 p_Delegate に OnLoaded 型のデリゲートを渡す
///     ロード終了したらデリゲート関数がコールされてロードされたデータが引数で渡される
/// 
/// 　　ロードする場所とタイプは以下
/// ＊場所
/// Type.Resource		...	Assets/Resource/ 以下
/// Type.Straming		...	iOS   ... Straming 以下
/// 　　　　　　　　　　　　Android  ... assets
/// Type.URI			...	URI or URL
/// 
/// ＊タイプ  （TextAsset or Texture2D）
/// typeof(TextAsset)
/// typeof(Texture2D)
/// 
/// 
/// 使用例：
///	 AssetAsyncLoader loader = AssetAsyncLoader.On(AssetAsyncLoader.Place.StramingAsset, 
///                                                    typeof(TextAsset), 
///                                                    "text/Q1", 
///                                                    delegate( System.Object p_Data )
/// { 
///     StartCoroutine("Start_Exec", p_Data);
/// } 
/// );
/// 
/// 
/// 気をつけること：
/// ・StartCoroutine されているので onDestroy で StopCorotine しないこと
/// 
/// </summary>

/// 
/// Asset をロードする
/// 
/// 非同期ロードです
/// ロードが完了したら自動的にメインスレッドのクローチンから 
/// コールバックデリゲート関数がコールされます
/// 
/// 
/// 
public class AssetAsyncLoader : MonoBehaviour {


	/// <summary>
	/// Loads one Texture2D or TextAsset from Resources, StreamingAssets or a URI on a throwaway
	/// GameObject, hands the result to the delegate, and then destroys itself.
	/// </summary>
	static string eTAG = "AssetAsyncLoader";
	
	//ロード場所
	public enum ePlace
	{
		Resource,
		StramingAsset,
		URI,			//URI or URL
	};
	
	//ロードされた時のデータ
	public delegate void OnLoaded( System.Object p_LoadedData );

	ePlace m_Place;
	OnLoaded m_Delegate;
	string m_FileName;
	System.Type m_Type;

	// Do not construct explicitly
	public AssetAsyncLoader (){}

	public static AssetAsyncLoader Create( ePlace p_Place, System.Type p_Type, string p_FileNameWithoutExt, OnLoaded p_Delegate ){
		GameObject obj = new GameObject("AssetAsyncLoader"+p_FileNameWithoutExt);
		AssetAsyncLoader loader = obj.AddComponent<AssetAsyncLoader>();
		loader.m_Place		= p_Place;
		loader.m_Type		= p_Type;
		loader.m_FileName	= p_FileNameWithoutExt;
		loader.m_Delegate	= p_Delegate;
		return loader;
	}
	
	/// <summary>
	/// Any type other than Texture2D or TextAsset loads nothing and never calls the delegate.
	/// </summary>
	IEnumerator Start () 
	{
		//***** テクスチャのロード ******
		if( m_Type == typeof( Texture2D )){
			//*** Resource からロード
			if( m_Place == ePlace.Resource ){
				Texture2D tex = (Texture2D)Resources.Load( m_FileName );
				// Resources.Load gives null for a missing file, and that null goes straight to the
				// delegate.
				m_Delegate( tex );
			}
			//*** Streaming Asset からロード
			else if( m_Place == ePlace.StramingAsset ){
				string fp = Path.Combine( Application.streamingAssetsPath, m_FileName+".png" );
				TADebug.Log(eTAG, "AssetAsynLoader "+fp);
				// When the path has a scheme, as the StreamingAssets path does inside an Android
				// APK, it must be read with WWW; a plain file path is read directly from disk.
				if( fp.Contains("://") ){
					WWW www = new WWW(fp);
					yield return www;
					try{
						m_Delegate( www.texture );
					}catch( System.Exception ex ){
						TADebug.LogError(eTAG, "AssetAsynLoader Error"+ex.ToString());
						// On failure the caller still gets a blank 4x4 texture, so the callback
						// always runs for StreamingAsset textures.
						Texture2D tex = new Texture2D( 4, 4 );
						m_Delegate( tex );
					}
				}else{
					// If the read fails, bytes stays null and is still handed to LoadImage; any
					// exception from that lands in the catch that follows.
					byte[] bytes = null;
					try{
						bytes = File.ReadAllBytes(fp);
					}catch( System.Exception ex ){
						TADebug.LogError(eTAG, "AssetAsynLoader Error(read)"+ex.ToString());
					}
					try{
						Texture2D tex = new Texture2D( 4, 4 );
						tex.LoadImage(bytes);
						m_Delegate( tex );
					}catch( System.Exception ex ){
						TADebug.LogError(eTAG, "AssetAsynLoader Error"+ex.ToString());
						Texture2D tex = new Texture2D( 4, 4 );
						m_Delegate( tex );
					}
				}
				TADebug.Log(eTAG, "AssetAsynLoader End");
			}
			//*** URI からロード
			else if( m_Place == ePlace.URI ){
				WWW www = new WWW(m_FileName);
				yield return www;
				m_Delegate( www.texture );
			}
		}
		//***** テキストファイルのロード ******
		else if( m_Type == typeof( TextAsset )){
			//*** Resourceからロード
			if( m_Place == ePlace.Resource ){
				TextAsset text = (TextAsset)Resources.Load( m_FileName, m_Type );
				// The text case hands over the raw bytes, not the TextAsset; a missing file gives
				// null, as the texture case does.
				m_Delegate( text != null ? text.bytes : null ); 
			}
			//*** StreamingAsset からロード
			else if( m_Place == ePlace.StramingAsset ){
				string fp = Path.Combine( Application.streamingAssetsPath, m_FileName+".txt" );
				if( fp.Contains("://") )
				{
					WWW www = new WWW(fp);
					yield return www;
					m_Delegate( www.bytes );
				}
				else
				{
					// As in the texture branch, a failed read is logged and null is handed over.
					byte[] bytes = null;
					try{
						bytes = File.ReadAllBytes(fp);
					}catch( System.Exception ex ){
						TADebug.LogError(eTAG, "AssetAsynLoader Error(read)"+ex.ToString());
					}
					m_Delegate( bytes );
				}
			}
			//*** URI からロード
			else if( m_Place == ePlace.URI ){
				WWW www = new WWW(m_FileName);
				yield return www;
				m_Delegate( www.bytes );
			}
		}
		
		// Reached only after the delegate has been called, so the object lives exactly as long as
		// one load.
		Destroy (gameObject);
	}
}
