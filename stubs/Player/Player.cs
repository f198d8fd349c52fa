// The player: the host's part of Unity. It registers the scenes and prefabs, loads "title", runs
// frames and feeds them the typed commands as a person's input, and prints the screen. The console
// (Main) and tests use the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class Player
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// The script given on the command line (null: standard input).
	public string ScriptPath { get; private set; }

	// True once `quit` ran or the game asked to quit.
	public bool Ended { get { return Host.QuitRequested; } }

	// Sets the screen and the prefs file (null: kept in memory only), then loads the title.
	public Player(int width = 1024, int height = 768, string prefsPath = null)
	{
		Host.SetScreen(width, height);
		if (prefsPath != null) Host.PrefsPath = prefsPath;
		Scenes.Register();
		Prefabs.Register();
		Host.LoadScene("title");
	}

	// From command-line arguments: [--screen WxH] [--prefs FILE] [SCRIPT].
	public static Player Start(params string[] args)
	{
		int w = 1024, h = 768;
		string prefs = null, script = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--screen" && i + 1 < args.Length)
			{
				string[] s = args[++i].Split('x');
				w = int.Parse(s[0], Inv); h = int.Parse(s[1], Inv);
			}
			else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else script = args[i];
		}
		return new Player(w, h, prefs) { ScriptPath = script };
	}

	// Runs one command line ("#" starts a comment). Returns what it prints (show), or "".
	// Throws ArgumentException for an unknown command or a missing object.
	public string Run(string commandLine)
	{
		string line = Uncomment(commandLine);
		if (line.Length == 0) return "";
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (cmd)
		{
			case "wait": Wait(Num(rest)); return "";
			case "tap": return Tap(rest) ? "" : "tap " + rest + ": covered by " + m_Cover;
			case "hold": return Hold(Head(rest), Num(Last(rest))) ? "" : "hold " + rest + ": covered by " + m_Cover;
			case "stroke":
				{
					var pts = new List<Vector2>();
					foreach (string p in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] xy = p.Split(',');
						if (xy.Length != 2) throw new ArgumentException("point " + p + " is not X,Y");
						pts.Add(new Vector2(Num(xy[0]), Num(xy[1])));
					}
					Stroke(pts.ToArray());
					return "";
				}
			case "key": Key(rest); return "";
			case "slide": Slide(Head(rest), Num(Last(rest))); return "";
			case "alert": Alert(rest); return "";
			case "gui": Gui(rest); return "";
			case "show": return Show();
			case "quit": Quit(); return "";
		}
		throw new ArgumentException("unknown command " + cmd);
	}

	// The line without its "#" comment, trimmed.
	static string Uncomment(string line)
	{
		int hash = line.IndexOf('#');
		return (hash >= 0 ? line.Substring(0, hash) : line).Trim();
	}

	static float Num(string s)
	{
		float f;
		if (!float.TryParse(s, NumberStyles.Float, Inv, out f)) throw new ArgumentException("not a number: " + s);
		return f;
	}
	static string Head(string s) { int i = s.LastIndexOf(' '); return i < 0 ? s : s.Substring(0, i).Trim(); }
	static string Last(string s) { int i = s.LastIndexOf(' '); return i < 0 ? "" : s.Substring(i + 1); }

	// ---- commands ----
	public void Wait(float seconds) { Host.RunSeconds(seconds); }

	string m_Cover;

	// NGUI's tap on an object: press, a frame, release and click. False (nothing sent) when another
	// collider lies over it where the finger would land (a dialog, the loading cover).
	public bool Tap(string name) { return Hold(name, 1f / 30f); }

	// A long press: press, that many seconds of frames, release and click (NGUI clicks on release
	// however long the press was; UIButtonLongpress ignores that click when it took the long press).
	public bool Hold(string name, float seconds)
	{
		GameObject go = Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		GameObject cover = Cover(go);
		if (cover != null) { m_Cover = PathOf(cover); return false; }
		Click(go, seconds);
		return true;
	}

	// NGUI's click on an object as a finger gives it, whatever covers it: press, that many seconds
	// of frames (at least one), release and click, then a frame.
	public static void Click(GameObject go, float seconds = 1f / 30f)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Host.RunSeconds(Math.Max(seconds, 1f / 30f));
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Host.Frame();
	}

	// What UICamera's raycast would hit first at the object's collider centre, when not the object.
	static GameObject Cover(GameObject go)
	{
		var box = go.GetComponent<BoxCollider>();
		Camera cam = CameraOf(go);
		if (box == null || !box.enabled || cam == null) return null;
		Vector3 sp = cam.WorldToScreenPoint(go.transform.TransformPoint(box.center));
		Ray ray = cam.ScreenPointToRay(sp);
		RaycastHit hit;
		if (!Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity)) return null;
		GameObject first = hit.collider.gameObject;
		return first == go ? null : first;
	}

	// One finger (id 0) down at the first point, moved through the others one frame each, up at the
	// last; the simulated mouse follows. Screen pixels, origin bottom left.
	public static void Stroke(params Vector2[] points)
	{
		if (points.Length == 0) return;
		for (int i = 0; i < points.Length; i++)
		{
			Host.SetInput(new[] { new Touch(0, points[i], i == 0 ? TouchPhase.Began : TouchPhase.Moved) }, points[i], true);
			Host.Frame();
		}
		Vector2 last = points[points.Length - 1];
		Host.SetInput(new[] { new Touch(0, last, TouchPhase.Ended) }, last, false);
		Host.Frame();
	}

	// A key (by KeyCode name; Escape is Android's back key) down for one frame.
	public void Key(string name)
	{
		KeyCode k;
		if (!Enum.TryParse(name, true, out k)) throw new ArgumentException("unknown key " + name);
		Host.SetInput(new Touch[0], Input.mousePosition, false, k);
		Host.Frame();
	}

	public void Slide(string name, float value)
	{
		GameObject go = Find(name);
		UISlider s = go != null ? go.GetComponent<UISlider>() : null;
		if (s == null) throw new ArgumentException("no active slider " + name);
		s.sliderValue = value;
	}

	// Answers the device alert with the button of that label, or "cancel" (the back key).
	public void Alert(string label)
	{
		bool ok = label == "cancel" ? EtceteraAndroid.cancelAlert() : EtceteraAndroid.answerAlert(label);
		if (!ok) throw new ArgumentException("no device alert with " + label);
		Host.Frame();
	}

	public void Gui(string text)
	{
		Host.ClickGui(text);
		Host.Frame();
	}

	public void Quit()
	{
		if (!Host.QuitRequested) Application.Quit();
	}

	// ---- finding and printing ----

	// Every active object, depth first from the roots in creation order.
	public static List<GameObject> ActiveObjects()
	{
		var list = new List<GameObject>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			var t = (Transform)o;
			if (t.parent == null) Walk(t, list);
		}
		return list;
	}

	static void Walk(Transform t, List<GameObject> list)
	{
		if (!t.gameObject.activeInHierarchy) return;
		list.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), list);
	}

	public static string PathOf(GameObject go)
	{
		string p = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	// The active object of that name (or ending that path), else the button (the nearest object up
	// with a collider) whose label shows that text. Of several, the one nearest the camera, as a
	// tap would hit it; on a tie the newest.
	public GameObject Find(string name)
	{
		var all = ActiveObjects();
		var found = all.FindAll(g => g.name == name || PathOf(g).EndsWith("/" + name, StringComparison.Ordinal));
		if (found.Count == 0)
			foreach (GameObject g in all)
			{
				UILabel l = g.GetComponent<UILabel>();
				if (l == null || l.text != name) continue;
				Transform t = g.transform;
				while (t != null && t.GetComponent<Collider>() == null) t = t.parent;
				found.Add(t != null ? t.gameObject : g);
			}
		GameObject best = null;
		foreach (GameObject g in found)
			if (best == null || g.transform.position.z <= best.transform.position.z) best = g;
		return best;
	}

	// The camera of the UI root above the object (the UI camera), else the scene's UI camera.
	static Camera CameraOf(GameObject go)
	{
		UICamera uc = go.transform.root.GetComponentInChildren<UICamera>();
		if (uc == null) uc = (UICamera)UnityEngine.Object.FindObjectOfType(typeof(UICamera));
		return uc != null ? uc.GetComponent<Camera>() : null;
	}

	// The screen rectangle (pixels, origin bottom left) of a transform's local box.
	static string ScreenRect(Camera cam, Transform t, Vector3 center, Vector3 size)
	{
		float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
		for (int c = 0; c < 4; c++)
		{
			Vector3 local = center + new Vector3(((c & 1) == 0 ? -0.5f : 0.5f) * size.x, ((c & 2) == 0 ? -0.5f : 0.5f) * size.y, 0);
			Vector3 s = cam.WorldToScreenPoint(t.TransformPoint(local));
			x0 = Math.Min(x0, s.x); y0 = Math.Min(y0, s.y); x1 = Math.Max(x1, s.x); y1 = Math.Max(y1, s.y);
		}
		return string.Format(Inv, "[{0},{1} {2}x{3}]", Px(x0), Px(y0), Px(x1 - x0), Px(y1 - y0));
	}

	static int Px(float v) { return (int)Math.Round(v, MidpointRounding.AwayFromZero); }

	// The screen: each active object with its path; widgets with their text or sprite, alpha and
	// rectangle on the screen; colliders' touch areas; covers' alpha; control values; the device alert.
	public string Show()
	{
		var sb = new StringBuilder();
		sb.AppendFormat(Inv, "-- screen {0}x{1}, scene {2}, t={3:0.00}s\n", Screen.width, Screen.height, Application.loadedLevelName, Time.time);
		foreach (GameObject go in ActiveObjects())
		{
			sb.Append(PathOf(go));
			Camera cam = CameraOf(go);
			UIWidget w = go.GetComponent<UIWidget>();
			if (w != null)
			{
				if (w is UILabel) sb.Append(" label=\"").Append(((UILabel)w).text).Append('"');
				if (w is UISprite) sb.Append(" sprite=").Append(((UISprite)w).spriteName);
				if (w is UITexture) sb.Append(((UITexture)w).mainTexture != null ? " texture" : " no-texture");
				sb.AppendFormat(Inv, " alpha={0:0.##}", w.alpha);
				if (!w.enabled) sb.Append(" hidden");
				if (cam != null) sb.Append(' ').Append(ScreenRect(cam, go.transform, Vector3.zero, Vector3.one));
			}
			var box = go.GetComponent<BoxCollider>();
			if (box != null && box.enabled && cam != null && w == null)
				sb.Append(" touch=").Append(ScreenRect(cam, go.transform, box.center, box.size));
			MaterialColorSet cover = go.GetComponent<MaterialColorSet>();
			if (cover != null) sb.AppendFormat(Inv, " color-alpha={0:0.##}", cover.color.a);
			UIPanel panel = go.GetComponent<UIPanel>();
			if (panel != null) sb.AppendFormat(Inv, " panel-alpha={0:0.##}", panel.alpha);
			UICheckbox check = go.GetComponent<UICheckbox>();
			if (check != null) sb.Append(" checked=").Append(check.isChecked ? "yes" : "no");
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null) sb.AppendFormat(Inv, " value={0:0.##}", slider.sliderValue);
			UIScrollBar bar = go.GetComponent<UIScrollBar>();
			if (bar != null) sb.AppendFormat(Inv, " scroll={0:0.##}", bar.scrollValue);
			sb.Append('\n');
		}
		if (EtceteraAndroid.alertShowing)
			sb.Append("device alert: ").Append(EtceteraAndroid.alertTitle).Append(": ").Append(EtceteraAndroid.alertMessage)
				.Append(" [").Append(string.Join("] [", EtceteraAndroid.alertButtons)).Append("]\n");
		return sb.ToString().TrimEnd('\n');
	}

	// ---- console ----
	public static int Main(string[] args)
	{
		Player p = Start(args);
		TextReader input = p.ScriptPath != null ? File.OpenText(p.ScriptPath) : Console.In;
		string line;
		while (!p.Ended && (line = input.ReadLine()) != null)
		{
			string cmd = Uncomment(line);
			if (cmd.Length == 0) continue;
			Console.WriteLine("> " + cmd);
			try
			{
				string o = p.Run(cmd);
				if (o.Length > 0) Console.WriteLine(o);
			}
			catch (ArgumentException e) { Console.WriteLine("error: " + e.Message); }
		}
		if (!p.Ended) p.Quit();
		return 0;
	}
}
