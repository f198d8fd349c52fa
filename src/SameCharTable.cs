/*
 * Decides whether two strings match when characters may be swapped for substitutes listed in a
 * JSON table loaded from def.c_CharTablePath. Create makes the single instance and loads the table
 * once. Both isSame overloads read the static table, so Create must have run before them.
 */
using UnityEngine;
using LitJson;

public class SameCharTable
{
    private static SameCharTable s_Instance = null;

    private static JsonData m_Table = null;

    public static SameCharTable Create()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }

        s_Instance = new SameCharTable();

        ReadData();

        return s_Instance;
    }

    private static string eTAG = "SameCharTable";
    private static void ReadData()
    {
        string j = ResourceManager.TextLoad(def.c_CharTablePath);
        m_Table = JsonMapper.ToObject(j);
    }

    /// <summary>
    /// Equal strings return true before any table lookup, and strings of different length return
    /// false. Otherwise each position is compared with the char overload.
    /// </summary>
    public static bool isSame(string p_SrcStr, string p_DstStr)
    {
        if (p_SrcStr.Equals(p_DstStr))
        {
            return true;
        }

        if (p_SrcStr.Length != p_DstStr.Length)
        {
            return false;
        }

        for (int n = 0; n < p_SrcStr.Length; n++)
        {
            if (isSame(p_SrcStr[n], p_DstStr[n]) == false)
            {
                return false;
            }
        }

        return true;
    }

    public static bool isSame(char p_SrcChar, char p_DstChar)
    {
        TADebug.Log(eTAG, "SameChar Comparing " + p_SrcChar + "=>" + p_DstChar);
        if(p_SrcChar == p_DstChar)
        {
            TADebug.Log(eTAG, "SameChar");
            return true;
        }

        // The source character, as a one-character string, is looked up as a key whose value lists
        // its accepted substitutes. The lookup runs one way: a key "x" with value "yz" makes
        // ('x','z') true, but ('z','x') is true only if key "z" lists x.
        string s = m_Table.ContainsKey(p_SrcChar + "") ? (string)m_Table[p_SrcChar + ""] : null;
        if(s == null)
        {
            TADebug.Log(eTAG, "SameChar no key");
            return false;
        }
        for(int n = 0; n < s.Length; n++)
        {
            if(s[n] == p_DstChar)
            {
                TADebug.Log(eTAG, "SameChar "+ p_SrcChar + "=>" + p_DstChar);
                return true;
            }
        }

        TADebug.Log(eTAG, "Not SameChar " + p_SrcChar + "=>" + p_DstChar);
        return false;
    }
}
