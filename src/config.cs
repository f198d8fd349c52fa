/*
 * Stores settings as PlayerPrefs integers, keyed by the eProperty name, optionally followed by an
 * underscore and an index or sub-key. Bools are written as 1 or 0 and read as true for any nonzero
 * value, so a key never written reads false. InitAtFirst writes the first-run defaults once,
 * guarded by bInitialized, and saves them with Flush.
 */
using UnityEngine;

public class Config
{
    //bool型
    public enum eProperty
    {
        /// <summary>
        /// The member names are the stored keys, so renaming one loses the values saved under it.
        /// </summary>
        bInitialized,   //初期化済みフラグ
        bPenMode,       //ペンモード
        nHanteiLevel,   //判定レベル
        bDisableRotate, //傾き機能無効
        bPurchased,     //問題セットを購入したかフラグ (配列bool)
        bModeCleared,     //問題セットをクリアしたかフラグ (配列bool)
        bUserReviewed,  //ユーザーがアプリレビューした

    }

    public Config(){}
		
    public static void InitAtFirst()
    {
        // Demo mode sets these two on every call, before the first-run check.
        if (def.c_bDemoMode)
        {
            Set(eProperty.bPurchased, 4, true);
            Set(eProperty.bPurchased, 5, true);
        }

        //初期化済みなら何もしない
        if (BoolGet(eProperty.bInitialized) == true) return;

        // 画面回転機能オフ
        Set(eProperty.bDisableRotate, true);

        //## 初期にデータを開放する(段位)
        Set(eProperty.bPurchased, 0, true); //初級
        Set(eProperty.bPurchased, 1, true); //中級

        ////## オプション初期化
        Set(eProperty.bPenMode, true);                     //ペンモード

        // The guard flag is written after the defaults, and Flush saves them together.
        Set(eProperty.bInitialized, true);
        Flush();
    }

    //----------------------------------------
    // bool型
    public static void Set( eProperty p_Prop, bool p_Value )
    {
        PlayerPrefs.SetInt(p_Prop.ToString(), p_Value ? 1 : 0);
    }
    public static bool BoolGet( eProperty p_Prop )
    {
        bool stat = (PlayerPrefs.GetInt(p_Prop.ToString()) == 0) ? false : true;
        return stat;
    }
    
    //----------------------------------------
    // int 型
    public static void Set( eProperty p_Prop, int p_Value )
    {
        PlayerPrefs.SetInt(p_Prop.ToString(), p_Value);
    }
    public static int IntGet( eProperty p_Prop )
    {
        int n = PlayerPrefs.GetInt(p_Prop.ToString());
        return n;
    }

    //----------------------------------------
    // bool型　（複数を簡単に扱う為に()としてサブキーを利用）
    public static void Set( eProperty p_Prop, int p_nNo, bool p_Value )
    {
        // Example: Set(bPurchased, 1, true) writes 1 under the key bPurchased_1.
        PlayerPrefs.SetInt(p_Prop.ToString() + "_" + p_nNo.ToString(), p_Value ? 1 : 0);
    }
    public static bool BoolGet( eProperty p_Prop, int p_nNo )
    {
        bool stat = (PlayerPrefs.GetInt(p_Prop.ToString() + "_" + p_nNo.ToString()) == 0) ? false : true;
        return stat;
    }

    //----------------------------------------
    // bool型　（複数を簡単に扱う為に()としてサブキーを利用）
    public static void Set( eProperty p_Prop, string p_SubKey, bool p_Value )
    {
        // Uses the same key form as the index overloads, so sub-key "1" and index 1 share one
        // entry.
        PlayerPrefs.SetInt(p_Prop.ToString() + "_" + p_SubKey, p_Value ? 1 : 0);
    }
    public static void Set( eProperty p_Prop, string p_SubKey, int p_Value )
    {
        PlayerPrefs.SetInt(p_Prop.ToString() + "_" + p_SubKey, p_Value);
    }
    
    //----------------------------------------
    public static bool BoolGet( eProperty p_Prop, string p_SubKey )
    {
        bool stat = (PlayerPrefs.GetInt(p_Prop.ToString() + "_" + p_SubKey) == 0) ? false : true;
        return stat;
    }
    public static int IntGet( eProperty p_Prop, string p_SubKey )
    {
        int n = PlayerPrefs.GetInt(p_Prop.ToString() + "_" + p_SubKey);
        return n;
    }

    //---------------------------------------------
    // すべての記録(Save)
    public static void Flush()
    {
        // Writes all pending PlayerPrefs changes to storage.
        PlayerPrefs.Save();
    }
}
