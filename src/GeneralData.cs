/*
 * Component that holds loose int, string and Object values, single and array, on any object.
 */
using UnityEngine;
/*
 * どこにでも設定しておくデータ
 */
public class GeneralData : MonoBehaviour 
{
    public int intValue;
    public string stringValue;
    public Object objValue;

    public int[] intArrayValue;
    public string[] stringArrayValue;
    public Object[] objArrayValue;
}
