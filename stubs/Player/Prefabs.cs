// The prefabs that the scripts load from Resources ("Prefabs/NAME") or that a scene binds (the
// drill button), built as the Unity editor held them.
using UnityEngine;
using static Kit;

public static class Prefabs
{
	public const string DrillButtonPath = "Prefabs/DrillButton";

	public static void Register()
	{
		Host.RegisterPrefab("Prefabs/Loading", Loading);
		Host.RegisterPrefab("Prefabs/HandReconManager", () => Add<HandReconManager>(Obj("HandReconManager", null)).gameObject);
		Host.RegisterPrefab("Prefabs/SenseiComp", SenseiComp);
		Host.RegisterPrefab("Prefabs/SenseiNG", () => Add<SenseiNG>(Obj("SenseiNG", null)).gameObject);
		Host.RegisterPrefab("Prefabs/DialogYesNo", () => Dialog("DialogYesNo", "Yes", "No"));
		Host.RegisterPrefab("Prefabs/DialogAlert", () => Dialog("DialogAlert", "OK", "Cancel"));
		Host.RegisterPrefab("Prefabs/OptionPanel", OptionPanel);
		Host.RegisterPrefab(DrillButtonPath, DrillButton);
	}

	// A full-screen cover over what the UI camera shows (world units: the camera shows 2 high), with
	// a colour-set fade that swallows input while shown, and a turning icon.
	static GameObject Loading()
	{
		GameObject go = Obj("Loading", null);
		Add<Loading>(go);
		GameObject fade = Obj("Fade", go, 0, 0, -1);
		fade.transform.localScale = new Vector3(4, 2.2f, 1);
		Add<MeshRenderer>(fade, r => r.sharedMaterial = Mat());
		Add<MaterialColorSet>(fade);
		Box(fade, 1, 1);
		GameObject icon = Sprite("Icon", go, "mj_loading", 0, 0, 0.2f, 0.2f, 10).gameObject;
		icon.transform.localPosition = new Vector3(0, 0, -1.1f);
		Add<LoadingIconRotation>(icon);
		return go;
	}

	static GameObject SenseiComp()
	{
		GameObject go = Obj("SenseiComp", null);
		Add<SenseiComp>(go, s =>
		{
			s.senseiSp = Sprite("Sensei", go, "mj_sensei_ok", 250, -50, 300, 400, 5);
			s.stampSp = Sprite("Stamp", go, "mj_stamp_hanamaru", -150, 100, 240, 240, 6);
		});
		return go;
	}

	// A modal dialog: the root's collider blocks input under it (UIDialog sizes it), the fade dims
	// the screen, and the scroll slides in with the title, message and buttons.
	static GameObject Dialog(string name, string ok, string cancel)
	{
		GameObject go = Obj(name, null);
		Add<UIDialog>(go);
		Box(go, 1, 1);
		Sprite("Fade", go, "mj_black", 0, 0, 1, 1, 20);
		GameObject scroll = Obj("Scroll", go, 0, 0, -1);
		Sprite("TitleBg", scroll, "mj_dlg_title", 0, 150, 600, 70, 21);
		Label("TitleLabel", scroll, "", 0, 150, 560, 40, 23);
		Sprite("MessageBg", scroll, "mj_dlg_message", 0, 20, 600, 180, 21);
		Label("MessageLabel", scroll, "", 0, 20, 560, 150, 23);
		DialogButton("OKButton", scroll, -150, -130, ok, go, "onOKButtonDidPush");
		DialogButton("CancelButton", scroll, 150, -130, cancel, go, "onCancelButtonDidPush");
		DialogButton("OtherButton", scroll, 0, -220, "Other", go, "onOtherButtonDidPush");
		return go;
	}

	static void DialogButton(string name, GameObject parent, float x, float y, string text, GameObject dialog, string fn)
	{
		GameObject b = Button(name, parent, x, y, 220, 80, -1);
		Message(b, dialog, fn);
		Sprite("Background", b, "mj_dlg_button", 0, 0, 220, 80, 22);
		Label("Label", b, text, 0, 0, 180, 40, 24);
		Add<UISliceImageButton>(b);
	}

	// The options window: judge level slider (three steps), three check boxes and three buttons.
	static GameObject OptionPanel()
	{
		GameObject go = Obj("OptionPanel", null);
		OptionPanel p = Add<OptionPanel>(go);
		GameObject fade = Obj("Fade", go, 0, 0, 1);
		fade.transform.localScale = new Vector3(1400, 800, 1);
		Add<MeshRenderer>(fade, r => r.sharedMaterial = Mat());
		Add<MaterialColorSet>(fade);

		GameObject slider = Button("HanteiLevelSlider", go, 80, 180, 360, 50, -1);
		p.hanteiLevelSlider = Add<UISlider>(slider, s => s.numberOfSteps = 3);
		UICheckbox Check(string name, float y)
		{
			GameObject c = Button(name, go, 80, y, 80, 80, -1);
			return Add<UICheckbox>(c);
		}
		p.penModeCheckbox = Check("PenModeCheckbox", 80);
		p.shitagakiCheckbox = Check("ShitagakiCheckbox", -10);
		p.rotateCheckbox = Check("RotateCheckbox", -100);

		GameObject OptButton(string name, string sprite, float x, string fn)
		{
			GameObject b = ImageButton(name, go, sprite, x, -220, 200, 80, go, fn);
			b.transform.localPosition = new Vector3(x, -220, -1);
			return b;
		}
		OptButton("OKButton", "mj_bt_ok", 220, "onOKButtonDidPush");
		OptButton("CrownClearButton", "mj_bt_crown_clear", -220, "onCrownClearButtonDidPush");
		OptButton("RestoreButton", "mj_bt_restore", 0, "onRestorePurchaseButtonDidPush");
		return go;
	}

	// One drill of the list; the drill panel sets its message, sound, icon and label.
	static GameObject DrillButton()
	{
		GameObject go = Button("DrillButton", null, 0, 0, 360, 100);
		Add<GeneralData>(go);
		Add<UIButtonMessage>(go);
		Add<UIButtonSoundHelper>(go);
		Sprite("Icon", go, "mj_crown_01", -130, 0, 64, 64, 2);
		Label("Label", go, "", 40, 0, 240, 40);
		return go;
	}
}
