/*
 * Holds the game's shared constants (scene, mode and difficulty enums, resource paths, hint
 * timings and store product ids), plus a one-time startup routine and a lookup from a product id
 * string to its position in c_ProductId. CommonInit must run before the tables it creates are
 * used, and later calls return at once.
 */
using UnityEngine;

public class GameDefinitions : MonoBehaviour
{
	private static bool s_bInit;
	public enum Scene
	{
		NULL = 0,
		BOOT,
		TITLE,
		SELECT,
		PLAY,
		SELECT_MENU,
	}
	
	/// <summary>
	/// Entries follow the order of Scene, so a Scene value cast to int can index its file name; for
	/// example, PLAY (4) gives "play".
	/// </summary>
	public static string[] c_SceneFileName =
	{
		"Null",
		"boot",
		"title",
		"select",
		"play",
		
		"select_Menu",	//	ドリルメニュー選択
	};
	
	public enum eDifficulty
	{
		Easy,
		Normal,
		Difficult,
		NUM,
	}
	public enum eMode
	{
		Hiragana,
		Katakana,
		AlphabetL,
		AlphabetS,
		Number,
		Kanji,
		MyDrill,
		NUM,
	}

	public enum eCopybookMode
	{
		Disable,
		Enable,
	}
	public enum eSubMode
	{
		One,
		Word,
		Free,
	}
	public static float c_HintTimeAtFirst = 10.0f;
	public static float c_HintTime = 5.0f;
	public static float c_HintShowTime = 3.0f;
	/// <summary>
	/// Positions in this array are the purchase indices that productIndexGet returns and that the
	/// purchased flags are keyed by.
	/// </summary>
	public static string[] c_ProductId = {
		"jp.co.zaldevik.mojigakien.item.hiragana000",
		"jp.co.zaldevik.mojigakien.item.katakana001",
		"jp.co.zaldevik.mojigakien.item.alphabet000",
		"jp.co.zaldevik.mojigakien.item.alphabet000",
		"jp.co.zaldevik.mojigakien.item.alphabet001",
		"jp.co.zaldevik.mojigakien.item.alphabet002",
	};
	
	public static string c_LWFPath = "lwf/";
	public static string c_PrefabPath = "Prefabs/";
	public static string c_AudioClipPath = "Sounds/";
	
	//	テーブル系統
	public static string c_StringTablePath_Jp = "Texts/Strings_jp";		// 汎用キー, 国際化フォーマット
	public static string c_StringTablePath_En = "Texts/Strings_en";		// 汎用キー, 国際化フォーマット
	public static string c_CharTablePath = "Texts/SameCharTbl";
	public static string c_DrillTablePath = "Texts/DrillSelect";
	public static string c_WebUrl = "http://www.studio.example/mojigaki/";
	public static string c_GooglePlayReviewUrl = "market://details?id=jp.co.zaldevik.mojigakien&hl=ja";
	public static bool c_bDemoMode = false;
	
	
	/**
	 *	@param	p_DefaultScene	GameSystem用の初期値
	**/
	public static void CommonInit( GameDefinitions.Scene p_DefaultScene )
	{
		// s_bInit is set only after every Create call has returned, so if one of them throws, the
		// next call runs the whole sequence again from the start.
		if( s_bInit == true ) {
			return;
		}
		
		//	デバッグの生成
		TADebug.Create();
		
		//	First-run defaults
		Config.InitAtFirst();
		
		//	システムの生成
		GameSystem.Create( p_DefaultScene );
		
		//	テーブルの生成
		SameCharTable.Create();
		CharTable.Create();
		ModeTable.Create();
		FlashTable.Create();
		
		s_bInit = true;
	}
	
	/**
	 *		プロダクト名を文字列で引き渡して、インデックス番号を戻す・・・{@link c_ProductId}から検索を行っています。
	**/
	public static int productIndexGet( string p_ProductIdentifier )
	{
		// A linear search that returns the first matching position; an id not in the array, or a
		// null argument, yields -1.
		for( int cnt = 0; cnt < c_ProductId.Length; cnt++ ) {
			if( c_ProductId[ cnt ].Equals(p_ProductIdentifier) ) {
				return cnt;
			}
		}
		return -1;
	}
}

// The short name that the scripts use for GameDefinitions.
public class def : GameDefinitions {}
