using UnityEngine;
using System.Collections;

public class GameUtils
{
	/*** タグでゲームオブジェクトを検索して並び替える
	 * @param tag 検索するタグ
	 * @return 検索して並び替えた結果
	 */
	public static GameObject[] FindGameObjectAndSortWithTag(string tag)
	{
		// Results are sorted by name with ordinal-free string comparison, so the order is stable
		// between runs even though FindGameObjectsWithTag returns no defined order.
		GameObject[] objs = GameObject.FindGameObjectsWithTag (tag);
		System.Array.Sort(objs, CompareObNames);
		return objs;
	}
	
	/*** 比較
	 */
	private static int CompareObNames(GameObject x, GameObject y)
	{
		// Throws if either object is null; both come from FindGameObjectsWithTag, which returns
		// only live objects.
		return x.name.CompareTo(y.name);
	}

	/*** ボーン用のハッシュテーブルを作成します
	 * @param obj ゲームオブジェクト
	 * @return 作成したハッシュテーブル
	 */
	public static Hashtable CreateBoneHashtable(GameObject obj)
	{
		Hashtable table = new Hashtable();
		// Walks the whole subtree depth-first, the root included.
		AppendBoneHashtable(ref table, obj.transform);
		return table;
	}
	
	/*** ボーンのハッシュテーブルに追加します。
	 * ※ 名前で検索できるようになる。
	 * @param table 追加するテーブル
	 * @param tr 対象のトランスフォーム
	 */
	public static void AppendBoneHashtable(ref Hashtable table, Transform tr) {
		// 名前をキーにして追加
		table.Add (tr.name, tr);
		
		// 子を検索
		for(int i=0; i<tr.childCount; i++) {
			// Hashtable.Add throws on a duplicate key, so two bones with the same name anywhere in
			// the tree make the whole build fail.
			AppendBoneHashtable(ref table, tr.GetChild(i));
		}
	}

	/** Trasnformを検索
	 * @param targetName 検索する名前
	 * @param obj 検索するゲームオブジェクト
	 * @param path 経路
	 * @return 見つかったトランスフォーム。見つからなかったら無し
	 */
	public static Transform FindTransform(string targetName, Transform obj, string path = null)
	{
		if (path == null) {
			path = string.Empty;
		}
		// The path is built as "/Root/Child/Leaf", so a target given as a path must start with a
		// slash and include the root name.
		path += "/";
		path += obj.name;
		// A bare name matches the first node found depth-first; a full path pins one node when
		// names repeat.
		if (obj.name.Equals(targetName) || path.Equals(targetName)) {
			return obj;
		}

		for(int i=0; i<obj.gameObject.transform.childCount; i++) {
			Transform found = FindTransform(targetName, obj.gameObject.transform.GetChild(i), path);
			if (found != null) {
				return found;
			}
		}
		return null;
	}
	
	/**
	 * 位置をセット
	 * @param tr トランスフォーム
	 * @param x
	 */
	public static void SetTransformX(ref Transform tr, float x) {
		Vector3 localPos = tr.localPosition;
		localPos.x = x;
		tr.localPosition = localPos;
	}
	public static void SetTransformY(ref Transform tr, float y) {
		Vector3 localPos = tr.localPosition;
		localPos.y = y;
		tr.localPosition = localPos;
	}
	public static void SetTransformZ(ref Transform tr, float z) {
		Vector3 localPos = tr.localPosition;
		localPos.z = z;
		tr.localPosition = localPos;
	}
	
	/** animatorのハッシュ値を読み込む
	 * @param c_AnimTable animatorの文字列テーブル
	 * @return 変換後ハッシュ値
	 */
	public static int[][] AnimStateLoad(string[][] c_AnimTable) {
		// Jagged output keeps the same shape as the input, so row and column indices carry over
		// unchanged.
		int[][] hashTable = new int[c_AnimTable.Length][];
		for(int i=0; i<c_AnimTable.Length; i++) {
			hashTable[i] = new int[c_AnimTable[i].Length];
			for (int j=0; j<c_AnimTable[i].Length; j++) {
				hashTable[i][j] = Animator.StringToHash(c_AnimTable[i][j]);
			}
		}
		return hashTable;
	}

	/** Enum を文字列から Get する
	 */	
	public static T EnumGet<T> (string p_MemberStr)
	{
		// Throws if the string names no member of T; the match is case-sensitive.
		return (T)System.Enum.Parse (typeof(T), p_MemberStr);
	}
	
	/**指定したゲームオブジェクトを子供にくっつける
	  * @param parent 親ゲームオブジェクト
	  * @param child くっつける子供のゲームオブジェクト
	 */
	public static void AttachChild(GameObject parent, GameObject child) {
		// After reparenting, local position, rotation and scale are reset so the child sits
		// exactly on the parent.
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
	}

	/**指定したゲームオブジェクトの子供をすべて削除する
	  * @param parent 親ゲームオブジェクト
	 */
	public static void RemoveChildAll(GameObject parent) {
		int numChild = parent.transform.childCount;
		// Iterates backwards so detaching a child does not shift the indices still to visit.
		for(int i=(numChild-1); i>=0; i--) {
			GameObject child;
			child = parent.transform.GetChild(i).gameObject;
			
			// Detaching first empties childCount at once, because Destroy only takes effect at the
			// end of the frame.
			child.transform.parent = null;

			Object.Destroy(child.gameObject);
			child = null;
		}
	}

	/**Layer設定
	 * @param p_Obj 設定するゲームオブジェクト
	 * @param p_nLayerNo 設定するレイヤー番号
	 */
	public static void LayerSet (GameObject p_Obj, int p_nLayerNo)
	{
		p_Obj.layer = p_nLayerNo;
		
		for (int i = 0; i < p_Obj.transform.childCount; i++) {
			LayerSet (p_Obj.transform.GetChild (i).gameObject, p_nLayerNo);
		}
	}

	/**Layer設定
	 * @param p_Obj 設定するゲームオブジェクト
	 * @param p_LayerName 設定するレイヤー名
	 */
	public static void LayerSet (GameObject p_Obj, string p_LayerName)
	{
		// NameToLayer returns -1 for an unknown name, and assigning -1 to layer raises an error.
		int nLayerNo = LayerMask.NameToLayer (p_LayerName);
		LayerSet (p_Obj, nLayerNo);
	}

	/** 画面のサイズを取得
	 * @return 画面サイズ
	 */
	public static Vector2 ScreenSize() {
		// NOTE : 縦画面固定の場合は、逆になるとのこと・・・。
		// Screen.width/Screen.heightが使えないらしい
		Vector2 sc;
		// This reads the display resolution, not the window size, so width and height follow the
		// device as reported.
		sc.x = Screen.currentResolution.width;
		sc.y = Screen.currentResolution.height;
		return sc;
	}
}
