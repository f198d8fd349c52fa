/*
 * Loads a JSON table once and answers per-character lookups from it: a font number, the first
 * flash name and a voice name. It also starts an async texture load whose asset name is built from
 * that font number. Create must run before any lookup, because every static method reads m_Table.
 */
using UnityEngine;


public class CharTable
{
	private static LitJson.JsonData m_Table;

	private static CharTable s_Instance;
	private static string c_TexturePath = "font/";
	private static string c_TextureNamePre = "kaki_font_";

	//-----------------------------------------------------------------------------
	//	メソッド
	//-----------------------------------------------------------------------------

	private static string c_CharTablePath = "Texts/CharTbl";



	/// <summary>
	/// Later calls return the first instance without rereading, so the table is loaded only once
	/// per run.
	/// </summary>
	public static CharTable Create()
	{
		if (s_Instance != null) return s_Instance;

		s_Instance = new CharTable();

		ReadData();

		return s_Instance;
	}

	private static void ReadData()
	{
		string str = ResourceManager.TextLoad(c_CharTablePath);

		m_Table = LitJson.JsonMapper.ToObject(str);
	}

	public static string CharToNumber(char p_Char)
	{
		// The key is the character as a one-letter string, e.g. 'a' gives "a", whose "FONT" value
		// is read as a string.
		string key = new string(p_Char, 1);

		return (string)m_Table[key]["FONT"];
	}


	public static bool TextureLoad(char p_Char, AssetAsyncLoader.OnLoaded p_Loaded)
	{
		string str = CharToNumber(p_Char);
		if (str == null) return false;
		// A FONT value of "05" gives the asset name "font/kaki_font_05", loaded as a Texture2D
		// from streaming assets; p_Loaded receives the result later.
		string assetName = c_TexturePath + c_TextureNamePre + str;
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.StramingAsset, typeof(Texture2D), assetName, p_Loaded);

		return true;
	}

	public static string FlashNameGet(char p_Char)
	{
		//SAMPLE(json):	"FLASH": ["a_01"],

		LitJson.JsonData jsonValue = m_Table[p_Char.ToString()];
		// Only the first element of the FLASH array is returned, even if more are listed.
		LitJson.JsonData flash_Table = jsonValue["FLASH"];
		return (string)flash_Table[0];
	}

	public static string VoiceNameGet(char p_Char)
	{
		//SAMPLE(json):	"VOICE":	"what"

		LitJson.JsonData jsonValue = m_Table[p_Char.ToString()];
		return (string)jsonValue["VOICE"];
	}

	//-----------------------------------------------------------------------------
}
