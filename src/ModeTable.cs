/*
 * Reads the drill table, a JSON array, once and caches each element's NAME. Mode index i then
 * refers to the same element in both TableGet and ModeNameGet. Create hosts the component on a new
 * GameObject, and ReadData must run before any getter is called.
 */
using UnityEngine;

public class ModeTable : MonoBehaviour
{
	static string eTAG = "ModeTable";

	private static LitJson.JsonData m_Table;
	private static string[] m_ModeNames;

	//-----------------------------------------------------------------------------
	//	メソッド

	public static LitJson.JsonData TableGet(int p_nIndex)
	{
		// The index must be in the range 0 to ModeNumGet()-1.
		return m_Table[p_nIndex];
	}

	public static string[] ModeNameGet()
	{
		return m_ModeNames;
	}

	public static int ModeNumGet()
	{
		return m_ModeNames.Length;
	}

	public static string ModeNameGet(int p_nIndex)
	{
		return m_ModeNames[p_nIndex];
	}

	private static ModeTable s_Instance;

	//-----------------------------------------------------------------------------
	//	メソッド

	public static ModeTable Create()
	{
		if (s_Instance != null) return s_Instance;
 
		GameObject obj = new GameObject("ModeTable");
		s_Instance = obj.AddComponent(typeof(ModeTable)) as ModeTable;
 
		ReadData();

		return s_Instance;
	}

	public static void ReadData()
	{
		string str = ResourceManager.TextLoad(def.c_DrillTablePath);

		m_Table = LitJson.JsonMapper.ToObject(str);

		// The array is sized to the element count, and each element's NAME is read as a string.
		m_ModeNames = new string[m_Table.Count];
		for (int i = 0; i < m_Table.Count; ++i)
		{
			var table = m_Table[i];
			m_ModeNames[i] = (string)table["NAME"];
		}
	}

	void Start ()
	{
	}

	void Update ()
	{
	}
}
