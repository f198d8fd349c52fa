/*
 * Loads the LWF movie named by lwfName synchronously and logs each named movie event when it
 * fires. It also prints the movie size and draws two buttons, one to restart playback and one to
 * step a single frame. ExecuteInEditMode makes Start and OnGUI run in the editor as well.
 */
using UnityEngine;
using LWF;


[ExecuteInEditMode]
public class LWFTest : LWFObject 
{
	static string eTAG = "LWFTest";

	void Start ()
	{
		string dir = System.IO.Path.GetDirectoryName(lwfName);
		// DirecotryName does not add a path delimiter, add one if the path is not empty.
		if (dir.Length > 0)
			dir += "/";
		
		if (Application.isEditor)
			UseDrawMeshRenderer();
		
		// Because the load is synchronous, lwf.width and lwf.height can be read right away at the
		// end of Start.
		Load(lwfName, dir, string.Empty);
		
		SetEventHandler("janken", delegate(Movie movie, Button button) {
			print("janken");
		});
		
		SetEventHandler("finish_guu", delegate(Movie movie, Button button) {
			print("finish_guu");
		});
		
		SetEventHandler("finish_choki", delegate(Movie movie, Button button) {
			print("finish_choki");
		});
		
		SetEventHandler("finish_paa", delegate(Movie movie, Button button) {
			print("finish_paa");
		});
		
		SetEventHandler("Guu", delegate(Movie movie, Button button) {
			print("Guu");
		});
		
		SetEventHandler("Choki", delegate(Movie movie, Button button) {	
			print("Choki");
		});
		
		SetEventHandler("Paa", delegate(Movie movie, Button button) {
			print("Paa");
		});
		
		SetEventHandler("appeal_end", delegate(Movie movie, Button button) {
			print("appeal_end");
		});
		
		SetEventHandler("screen_touched", delegate(Movie movie, Button button) {
			print("screen_touched");
		});
		
		
		Debug.Log("Size = " + lwf.width + ", " + lwf.height);
	}
	
	void OnGUI()
	{
		Rect r1 = new Rect(0, 0, 200, 70);
		// The first button restarts from frame 0; the second, 100 pixels lower, advances one frame
		// per click.
		if (GUI.Button(r1, "Top"))
		{
			lwf.rootMovie.GotoAndPlay(0);
		}
		
		r1.y += 100;
		if (GUI.Button(r1, "Next"))
		{
			lwf.rootMovie.NextFrame();
		}
	}
}
