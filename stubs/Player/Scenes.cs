// The scenes "title" and "play" as the Unity editor held them: their objects, components, inspector
// values and button wiring. Only what the scripts look up, bind or message is here.
using UnityEngine;
using static Kit;

public static class Scenes
{
	public static void Register()
	{
		Host.RegisterLayer("BG");
		Host.RegisterScene("title", Title);
		Host.RegisterScene("play", Play);
	}

	// ---- title ----
	static readonly string[] c_ModeButtons = {
		"00AlphabetLButton", "01AlphabetSButton", "02AlphabetLA1Button",
		"03AlphabetSA1Button", "04AlphabetLA2Button", "05AlphabetSA2Button" };
	static readonly string[] c_ModeLabels = {
		"ABC", "abc", "ABC words 1", "abc words 1", "ABC words 2", "abc words 2" };

	static void Title()
	{
		UIRoot(out GameObject root);
		GameObject sceneGo = Obj("SceneTitle", null);
		SceneTitle scene = Add<SceneTitle>(sceneGo);

		scene.commonPanel = Add<UIPanel>(Obj("CommonPanel", root));

		GameObject logo = Obj("LogoPanel", root, 0, 200);
		scene.logoPanel = Add<TitleLogoPanel>(logo, p =>
		{
			p.sceneTitle = scene;
			p.spKA = Sprite("KA", logo, "title_ka", -200, 0, 180, 180);
			p.spKI = Sprite("KI", logo, "title_ki", 0, 0, 180, 180);
			p.spDO = Sprite("DO", logo, "title_do", 200, 0, 180, 180);
		});
		scene.charPanel = Add<TitleCharPanel>(Obj("CharPanel", root));

		// Main menu.
		GameObject menu = Obj("MenuPanel", root, 0, -200);
		scene.menuPanel = Add<TitleMenuPanel>(menu, p => p.sceneTitle = scene);
		ImageButton("StartButton", menu, "mj_bt_start", 0, 0, 280, 110, menu, "onStartButtonDidPush");
		ImageButton("OptionButton", menu, "mj_bt_option", -320, 0, 200, 90, sceneGo, "onOptionButtonDidPush");
		ImageButton("HelpButton", menu, "mj_bt_help", 320, 0, 200, 90, sceneGo, "onHelpButtonDidPush");

		// Mode list: a clipped column of six buttons (four rows visible) with a scroll bar and arrows.
		GameObject mode = Obj("SelectModePanel", root);
		Add<UIPanel>(mode);
		GameObject scroll = Obj("ScrollPanel", mode);
		UIPanel scrollPanel = Add<UIPanel>(scroll, p => p.clipRange = new Vector4(0, 0, 460, 360));
		GameObject gridGo = Obj("Grid", scroll, 0, 135);
		UIGrid grid = Add<UIGrid>(gridGo, g => { g.maxPerLine = 6; g.cellWidth = 460; g.cellHeight = 90; });
		for (int i = 0; i < c_ModeButtons.Length; i++)
		{
			GameObject b = Button(c_ModeButtons[i], gridGo, 0, -90 * i, 420, 80);
			Add<GeneralData>(b, d => d.intValue = i);
			Add<UIButtonLongpress>(b, l => { l.target = mode; l.functionName = "onModeButtonDidPush"; });
			Label("Label", b, c_ModeLabels[i], 0, 0, 300, 40);
			Sprite("yen", b, "mj_yen", -160, 0, 40, 40, 2);
		}
		UIScrollBar bar = Add<UIScrollBar>(Obj("ScrollBar", mode, 260, 0));
		GameObject arrows = Obj("ScrollBarArrow", mode, 260, 0);
		UIImageButton up = Add<UIImageButton>(ImageButton("UpArrow", arrows, "mj_arrow_up", 0, 220, 60, 60));
		UIImageButton down = Add<UIImageButton>(ImageButton("DownArrow", arrows, "mj_arrow_down", 0, -220, 60, 60));
		Add<UIScrollBarArrow>(arrows, a => { a.scrollPanel = scrollPanel; a.scrollBar = bar; a.scrollGrid = grid; a.upArrow = up; a.downArrow = down; });
		GameObject ret = ImageButton("ReturnButton", mode, "mj_bt_return", -400, 300, 160, 80, mode, "onReturnButtonDidPush");
		Add<UIButtonShortcutKey>(ret, k => k.keyCode = KeyCode.Escape);
		scene.selectModePanel = Add<TitleSelectModePanel>(mode, p => { p.sceneTitle = scene; p.grid = grid; });

		// Difficulty.
		GameObject dif = Obj("SelectDifPanel", root);
		scene.selectDifPanel = Add<TitleSelectDifPanel>(dif, p => p.sceneTitle = scene);
		ImageButton("EasyButton", dif, "mj_bt_easy", 0, 150, 360, 100, dif, "onEasyButtonDidPush");
		ImageButton("NormalButton", dif, "mj_bt_normal", 0, 0, 360, 100, dif, "onNormalButtonDidPush");
		ImageButton("HardButton", dif, "mj_bt_hard", 0, -150, 360, 100, dif, "onHardButtonDidPush");
		ImageButton("ReturnButton", dif, "mj_bt_return", -400, 300, 160, 80, dif, "onReturnButtonDidPush");

		// Drill list: the script fills the grid from the DrillButton prefab.
		GameObject drill = Obj("SelectDrillPanel", root);
		GameObject list = Obj("ListGrid", drill, 0, 150);
		scene.selectDrillPanel = Add<TitleSelectDrillPanel>(drill, p =>
		{
			p.sceneTitle = scene;
			p.listGrid = Add<UIGrid>(list, g => { g.cellWidth = 400; g.cellHeight = 110; });
			p.prefDrillButton = (GameObject)Resources.Load(Prefabs.DrillButtonPath, typeof(GameObject));
		});
		ImageButton("ReturnButton", drill, "mj_bt_return", -400, 300, 160, 80, drill, "onReturnButtonDidPush");

		foreach (GameObject p in new[] { menu, mode, dif, drill }) p.SetActive(false);

		GameObject lwfRoot = Obj("LWFRoot", null);
		lwfRoot.layer = LayerMask.NameToLayer("BG");
		scene.lwfRoot = lwfRoot;
		SoundHelperObj();
		Add<And_IABEventListener>(Obj("And_IABEventListener", null));
	}

	// ---- play ----
	static void Play()
	{
		Camera cam = UIRoot(out GameObject root);
		GameObject playGo = Obj("ScenePlay", null);
		ScenePlay play = Add<ScenePlay>(playGo);
		play.uiCamera = cam.GetComponent<UICamera>();

		// The panels turn with the screen (rotation option).
		UIPanel Panel(string name, float z)
		{
			GameObject go = Obj(name, root, 0, 0, z);
			Add<ReverseMode>(go);
			return Add<UIPanel>(go);
		}
		play.bgPanel = Panel("BgPanel", 10);
		play.uiPanel = Panel("UIPanel", 0);
		play.senseiPanel = Panel("SenseiPanel", -5);

		GameObject ui = play.uiPanel.gameObject;
		play.homeTypeButton = ImageButton("HomeButton", ui, "mj_bt_home_1", -432, 304, 120, 120, playGo, "onHomeDidPush").GetComponent<UISprite>();
		play.saitenButton = ImageButton("SaitenButton", ui, "mj_bt_saiten", 432, -304, 140, 100, playGo, "onReconStart");
		ImageButton("ClearButton", ui, "mj_bt_clear", -432, -304, 140, 100, playGo, "onReconClear");
		play.rotButton = ImageButton("RotButton", ui, "mj_bt_rot", 432, 304, 120, 120, playGo, "onRotButtonDidPush");
		play.hintButton = ImageButton("HintButton", ui, "mj_bt_hint", 296, 304, 120, 120);
		Message(play.hintButton, playGo, "onHintButtonDidPush", UIButtonMessage.Trigger.OnPress);
		Message(play.hintButton, playGo, "onHintButtonDidRelease", UIButtonMessage.Trigger.OnRelease);

		// Writing: touches are taken through the UI camera on a screen-wide collider behind the
		// buttons; the screen camera (pixel units, placed by TegakiManager2) shows movies and ink.
		GameObject screenCam = Obj("ScreenCamera", null);
		Camera sc = Add<Camera>(screenCam, c => c.orthographicSize = Screen.height / 2f);
		Add<AutoScreenSize>(screenCam);
		GameObject tegaki = Obj("TegakiManager", root, 0, 0, 50);
		Box(tegaki, 768f * Screen.width / Screen.height, 768);
		play.tegakiManager = Add<TegakiManager2>(tegaki, t => { t.screenCamera = sc; t.tegakiCamera = cam; });

		play.drawPath = Add<DrawVectorLine>(Obj("DrawPath", null), d => { d.lineMaterial = Mat(); d.lineWidth = 8; });
		play.mojiMaterial = Mat();
		play.mojiInputBgMaterial = Mat();
		SoundHelperObj();
	}
}
