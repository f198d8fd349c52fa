// The player's building blocks for scenes and prefabs (what the Unity editor's inspector would
// hold): plain objects, widgets and buttons, laid out in UI units of a 1024x768 layout under a
// UIRoot 768 high. As in NGUI 2 a widget's size is its scale; a button is a collider that takes
// the player's taps and a component that turns them into a message.
using UnityEngine;

public static class Kit
{
	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	// Adds a component and hands it to a setter, so an object's inspector values read in one place.
	public static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}

	public static UISprite Sprite(string name, GameObject parent, string sprite, float x, float y, float w, float h, int depth = 1)
	{
		var go = Obj(name, parent, x, y);
		go.transform.localScale = new Vector3(w, h, 1);
		return Add<UISprite>(go, s => { s.spriteName = sprite; s.depth = depth; });
	}

	public static UILabel Label(string name, GameObject parent, string text, float x, float y, float w, float h, int depth = 3)
	{
		var go = Obj(name, parent, x, y);
		go.transform.localScale = new Vector3(w, h, 1);
		return Add<UILabel>(go, l => { l.text = text; l.depth = depth; });
	}

	public static BoxCollider Box(GameObject go, float w, float h)
	{
		return Add<BoxCollider>(go, b => b.size = new Vector3(w, h, 1));
	}

	public static UIButtonMessage Message(GameObject go, GameObject target, string fn,
		UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		return Add<UIButtonMessage>(go, m => { m.target = target; m.functionName = fn; m.trigger = trigger; });
	}

	// A one-piece image button: the sprite is the button (size = scale, collider = unit box).
	public static GameObject ImageButton(string name, GameObject parent, string sprite, float x, float y, float w, float h,
		GameObject target = null, string fn = null)
	{
		GameObject go = Sprite(name, parent, sprite, x, y, w, h, 2).gameObject;
		Box(go, 1, 1);
		if (fn != null) Message(go, target, fn);
		return go;
	}

	// A button whose parts are children: an unscaled object with a collider of the button's size.
	public static GameObject Button(string name, GameObject parent, float x, float y, float w, float h, float z = 0)
	{
		GameObject go = Obj(name, parent, x, y, z);
		Box(go, w, h);
		return go;
	}

	public static AudioClip Clip(string name)
	{
		return (AudioClip)Resources.Load("Sounds/" + name, typeof(AudioClip));
	}

	// A UI root 768 units high with its camera (orthographic size 1: it shows the root's 768 units
	// from bottom to top). The camera stands back from the widgets so that rays from it meet them.
	public static Camera UIRoot(out GameObject root)
	{
		root = Obj("UI Root", null);
		Add<UIRoot>(root, r => { r.scalingStyle = global::UIRoot.Scaling.FixedSize; r.manualHeight = 768; });
		GameObject camGo = Obj("Camera", root, 0, 0, -1000);
		Camera cam = Add<Camera>(camGo, c => c.orthographicSize = 1);
		Add<UICamera>(camGo);
		return cam;
	}

	// The scene's sound player: four tracks (0 is the music) and the clips that the scripts play:
	// the music, the pen sound while writing, the drill buttons' select sound.
	public static void SoundHelperObj()
	{
		GameObject go = Obj("SoundHelper", null);
		for (int i = 0; i < 4; i++) Add<AudioSource>(go);
		Add<SoundHelper>(go, s => { s.Bgm = Clip("bgm_title"); s.TouchStart = Clip("se_pen"); s.Select = Clip("se_select"); });
	}

	public static Material Mat()
	{
		return new Material(Shader.Find("Unlit/Transparent Colored"));
	}
}
