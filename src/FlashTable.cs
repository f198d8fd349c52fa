/*
 * Reads a JSON object that maps flash file names to spelling and voice fields, and builds two
 * static maps from it. One map goes from file name to its fields, the other from each character to
 * the files whose HIRA, KATA or EN spelling contains it. Lookups go by character, by file name, or
 * by a whole spelling. Both maps only grow, so Create's guard keeps the data from being read
 * twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class FlashTable
{
	static string eTAG = "FlashTable";

	private static FlashTable s_Instance;

	//-----------------------------------------------------------------------------
	//	メソッド
	private static string c_FlashTablePath = "Texts/FlashTbl";
	/// <summary>
	/// File name to a dictionary of its six fields (ID, HIRA, KATA, EN, JP_VOICE, EN_VOICE), where
	/// absent fields are null.
	/// </summary>
	private static Dictionary<string, Dictionary<string,string>> s_Flash2Str = new Dictionary<string, Dictionary<string,string>>();
	/// <summary>
	/// Character to file names, in registration order, whose spellings contain that character.
	/// </summary>
	private static Dictionary<char, List<string>> s_Char2Flash = new Dictionary<char, List<string>>();

	public static FlashTable Create()
	{
		if (s_Instance != null)
		{
			return s_Instance;
		}

		s_Instance = new FlashTable();

		ReadData();

		return s_Instance;
	}

	public static void ReadData()
	{
		string str = ResourceManager.TextLoad(c_FlashTablePath);

		LitJson.JsonData tableData = LitJson.JsonMapper.ToObject(str);

		IDictionary tableDictionary = tableData as IDictionary;

		foreach (string flashFileName in tableDictionary.Keys)
		{
			LitJson.JsonData jsonValue = tableData[flashFileName];
			// Entries whose JSON value is null, such as "hato_02" in the sample, are skipped
			// inside RegistFlash.
			RegistFlash(flashFileName, jsonValue);
		}
		
		//SAMPLE(json):
		//{
		//		"hato_01":{
		//			"ID":"hato", 
		//			"KATA":"ハト", 
		//			"EN":"HATO", 
		//			"JP_VOICE":"hato", 
		//			"EN_VOICE":"hato"
		//			}, 
		//		"hato_02":null, 
		//	    ・・・・
		//
	}

	private static void RegistFlash(string p_FlashFileName, LitJson.JsonData p_JsonData)
	{
		if (p_JsonData != null)
		{
			// Missing or non-string fields come back as null and are still stored under their key.
			string id = StringFromJsonData(p_JsonData, "ID");
			string hira = StringFromJsonData(p_JsonData, "HIRA");
			string kata = StringFromJsonData(p_JsonData, "KATA");
			string en = StringFromJsonData(p_JsonData, "EN");
			string jp_Voice = StringFromJsonData(p_JsonData, "JP_VOICE");
			string en_Voice = StringFromJsonData(p_JsonData, "EN_VOICE");
			
			// Files are indexed by HIRA characters first, then KATA, then EN, which fixes their
			// order in each character's list.
			if(hira != null)
			{
				RegistFlashByChar(p_FlashFileName, hira);
			}
			if(kata != null)
			{
				RegistFlashByChar(p_FlashFileName, kata);
			}
			if(en != null)
			{
				RegistFlashByChar(p_FlashFileName, en);
			}
			
			//変換テーブルの登録
			Dictionary<string,string> strDict = new Dictionary<string, string>();
			strDict.Add("ID", id);
			strDict.Add("HIRA", hira);
			strDict.Add("KATA", kata);
			strDict.Add("EN", en);
			strDict.Add("JP_VOICE", jp_Voice);
			strDict.Add("EN_VOICE", en_Voice);
			// Dictionary.Add throws if the same file name is registered twice.
			s_Flash2Str.Add(p_FlashFileName, strDict);
		}
	}
	
	private static string StringFromJsonData(LitJson.JsonData p_JsonData, string p_Key)
	{
		if(p_JsonData == null)
		{
			return null;
		}
		
		IDictionary dictionary = p_JsonData as IDictionary;
		if (!dictionary.Contains(p_Key))
		{
			return null;
		}

		LitJson.JsonData jsonValueString = p_JsonData[p_Key];
		if (jsonValueString == null || !jsonValueString.IsString)
		{
			return null;
		}
		
		return (string)jsonValueString;
	}
	
	private static void RegistFlashByChar(string p_FlashFileName, string str)
	{
		if(str == null)
		{
			return;
		}
		
		//同じflash名を複数キー(文字)に登録する対応
		//重複チェック
		for (int i = 0; i < str.Length; i++)
		{
			char c = str[i];
			bool isFirstOccurrence = true;
			// The inner scan skips a character already seen earlier in this string, so "HAHA" adds
			// the file once under 'H' and once under 'A'.
			for (int j = 0; j < i; j++)
			{
				if(c == str[j])
				{
					isFirstOccurrence = false;
					break;
				}
			}
			
			if(isFirstOccurrence)
			{
				List<string> flashFileNames;
				if (s_Char2Flash.ContainsKey(c))
				{
					flashFileNames = s_Char2Flash[c];
				}
				else
				{ 
					flashFileNames = new List<string>();
					s_Char2Flash.Add(c, flashFileNames);
				}
				
				flashFileNames.Add(p_FlashFileName);
			}
		}	
	}
	
	public static Dictionary<string, string> InfoGet(char p_Ch)
	{
		List<string> flashFileNames;
		s_Char2Flash.TryGetValue(p_Ch, out flashFileNames);
		if(flashFileNames == null || flashFileNames.Count == 0)
		{
			return null;
		}
		
		//先頭を対応
		string flashFileName = flashFileNames[0];
		// When several files share a character, the one registered first is returned.
		return s_Flash2Str[flashFileName];
	}
	
	public static Dictionary<string, string> InfoGet(string p_LWFName)
	{
		// The indexer throws KeyNotFoundException for an unknown name.
		return s_Flash2Str[p_LWFName];
	}
	
	public static string FindLWFBySpell(string p_Spell)
	{
		foreach(KeyValuePair<string, Dictionary<string,string>> pair in s_Flash2Str)
		{
			string flashFileName = pair.Key;
			Dictionary<string,string> strDict = pair.Value;
			// The first entry in dictionary enumeration order that matches any spelling wins.
			if(strDict.ContainsKey("HIRA") && strDict["HIRA"] != null && strDict["HIRA"].Equals(p_Spell))
			{
				return flashFileName;
			}
			if(strDict.ContainsKey("KATA") && strDict["KATA"] != null && strDict["KATA"].Equals(p_Spell))
			{
				return flashFileName;
			}
			if(strDict.ContainsKey("EN") && strDict["EN"] != null)
			{
				//lwfはほとんど小文字なので、切り替えます
				p_Spell = p_Spell.ToUpper();
				
				if(strDict["EN"].Equals(p_Spell))
				{
					return flashFileName;
				}
			}
		}
		
		return null;
	}
}
