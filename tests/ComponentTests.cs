/*
 * Tests put the game's components on hand-built or prefab-made objects and run frames, input,
 * clicks and messages through Host and Player. They then check what the components leave on
 * transforms, colours, labels, the captured log and recorded messages. Each test runs inside
 * Fresh.Run, and most build their objects through the Scene helper so that those objects wake
 * together as one scene. Ear stands in for a message receiver: components send to it by name, and
 * the tests compare its list of heard lines in order. Time moves only by Host.Frame or
 * Host.RunSeconds, so many checks bracket a moment between two waits, such as a hold that fires
 * after 2.9 seconds but before 3.1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// Issue 3 (dialog, title panels, input frames, blinking frame) and the components of jobs 18-21,
// placed on objects as a scene holds them.
public class ComponentTests
{
	// ---- helpers ----

	// Builds a scene of the test's own objects (with the log captured); they wake together when it
	// returns, as a scene's do.
	static StringBuilder Scene(Action build)
	{
		// The log is taken before the scene loads, so messages that objects send while waking are
		// in it.
		StringBuilder log = Game.Capture();
		// Every call registers its builder under the same name, test, so each load runs the
		// builder of the current call.
		Host.RegisterScene("test", build);
		Host.LoadScene("test");
		return log;
	}

	// Records the messages that the components under test send.
	public class Ear : MonoBehaviour
	{
		/// <summary>
		/// Each handler adds one line per message, and the tests compare whole lists, so both order
		/// and count matter.
		/// </summary>
		public List<string> Heard = new List<string>();
		/// <summary>
		/// Positions print as floats, so a touch at x 10, y 20 with no movement gives "begin 10,20
		/// d0".
		/// </summary>
		void onTouchBegin(TouchManager.TouchData t) { Heard.Add("begin " + t.position.x + "," + t.position.y + " d" + t.deltaPosition.x); }
		void onTouchPress(TouchManager.TouchData t) { Heard.Add("press " + t.position.x + "," + t.position.y + " d" + t.deltaPosition.x + " " + t.phase); }
		void onTouchEnd(TouchManager.TouchData t) { Heard.Add("end " + t.position.x + "," + t.position.y + " " + t.phase); }
		void onTouchCancel(TouchManager.TouchData t) { Heard.Add("cancel " + t.fingerId); }
		void onDo(GameObject sender) { Heard.Add("do " + sender.name); }
		void onRev() { Heard.Add("rev"); }
	}

	static void Near(Color want, Color got)
	{
		// Each channel, alpha included, must lie within 0.002 of the wanted value, and a failure
		// message shows both colours.
		Assert.True(Math.Abs(want.r - got.r) < 2e-3f && Math.Abs(want.g - got.g) < 2e-3f && Math.Abs(want.b - got.b) < 2e-3f
			&& Math.Abs(want.a - got.a) < 2e-3f, "want " + want + " got " + got);
	}

	// ---- issue 3 ----

	[Fact]
	public void Dialog_from_prefab_opens_takes_OK_closes_and_is_destroyed() => Fresh.Run(() => {
		Game.Capture();
		Prefabs.Register();
		Kit.UIRoot(out GameObject root);
		UIPanel panel = Kit.Add<UIPanel>(Kit.Obj("Panel", root));
		var heard = new List<UIDialog.eStatus>();
		UIDialog dlg = UIDialog.Create(panel, -1f, def.c_PrefabPath + "DialogYesNo", UIDialog.eType.YesNo,
			"Title", "Message", (s, st) => heard.Add(st));
		Assert.Equal("Message", GameUtils.FindTransform("MessageLabel", dlg.transform).GetComponent<UILabel>().text);
		dlg.Open();
		GameObject ok = GameUtils.FindTransform("OKButton", dlg.transform).gameObject;
		// Opened comes only once the slide-in ends, between 0.4 and 0.6 seconds after Open, so the
		// click at 0.3 seconds is dropped and nothing has been heard at 0.4.
		Host.RunSeconds(0.3f);
		Player.Click(ok);   // still sliding in: no push yet
		Host.RunSeconds(0.1f);
		Assert.Empty(heard);
		Host.RunSeconds(0.2f);
		Assert.Equal(new[] { UIDialog.eStatus.Opened }, heard);

		// Once the dialog is open, OK reports OKDidPush within the click itself and starts the
		// close.
		Player.Click(ok);
		Assert.Equal(UIDialog.eStatus.OKDidPush, heard[1]);
		Player.Click(GameUtils.FindTransform("CancelButton", dlg.transform).gameObject);   // closing: ignored
		// The dialog is still in the scene after the push and goes only when its close has run.
		Assert.NotNull(GameObject.Find("DialogYesNo(Clone)"));
		Host.RunSeconds(0.6f);
		Assert.Equal(new[] { UIDialog.eStatus.Opened, UIDialog.eStatus.OKDidPush, UIDialog.eStatus.Closed }, heard);
		Assert.Null(GameObject.Find("DialogYesNo(Clone)"));
		// The test compares with == rather than Assert.Null, so the Object equality operator, not
		// reference identity, decides whether the destroyed dialog counts as null.
		Assert.True(dlg == null);
	});

	[Fact]
	public void Title_menu_close_reports_MenuClosed_to_the_scene() => Fresh.Run(() => {
		Player p = Game.Menu(out _);
		GameObject menu = p.Find("MenuPanel");
		// The menu starts at rest at y -200, checked to two decimal places.
		Assert.Equal(-200f, menu.transform.localPosition.y, 2);
		// The scene holds the next panel until the menu says it has closed.
		SceneTitle.instance.Event(SceneTitle.eEvent.MenuClose, SceneTitle.eEvent.SelectDifOpen);
		p.Wait(0.5f);
		Assert.True(menu.activeSelf);
		Assert.Null(p.Find("SelectDifPanel"));
		// Between 0.5 and 1 second after MenuClose, the menu deactivates and only then does
		// SelectDifPanel appear, with the menu back at its rest height.
		p.Wait(0.5f);
		Assert.False(menu.activeSelf);
		Assert.Equal(-200f, menu.transform.localPosition.y, 2);
		Assert.NotNull(p.Find("SelectDifPanel"));
		// The mode panel's close does the same with its follow-up.
		SceneTitle.instance.Event(SceneTitle.eEvent.SelectModeOpen);
		// Two seconds lets the mode panel finish opening before it is closed again.
		p.Wait(2);
		SceneTitle.instance.Event(SceneTitle.eEvent.SelectModeClose, SceneTitle.eEvent.MenuOpen);
		// After the close, the mode panel is gone and its follow-up, MenuOpen, has shown the menu
		// again.
		p.Wait(2);
		Assert.Null(p.Find("SelectModePanel"));
		Assert.True(menu.activeSelf);
	});

	[Fact]
	public void Title_logo_lands_KA_and_opens_the_menu_once() => Fresh.Run(() => {
		Player p = Game.Start(out _);
		p.Wait(5);   // the menu is open and at rest
		GameObject menu = p.Find("MenuPanel"), ka = p.Find("KA");
		SceneTitle.instance.logoPanel.Open();
		// NaN marks that the menu has not moved yet, so only the first frame on which it drops
		// below -201 records KA's height.
		float kaYWhenMenuMoved = float.NaN;
		for (int i = 0; i < 120; i++)
		{
			Host.Frame();
			if (float.IsNaN(kaYWhenMenuMoved) && menu.transform.localPosition.y < -201f) kaYWhenMenuMoved = ka.transform.localPosition.y;
		}
		Assert.Equal(0f, kaYWhenMenuMoved, 2);   // LogoOpened came when KA landed
		// A second LogoOpened would reopen the menu from where it was and leave it off its place.
		Assert.Equal(-200f, menu.transform.localPosition.y, 2);
		// After landing, KA rests at x -200 and y 0.
		Assert.Equal(new Vector3(-200, 0, 0), ka.transform.localPosition);
	});

	// The play scene's first input frame (first drill at Easy, once writing has started).
	static void FrameRectHoldsFrameCentre(int w, int h)
	{
		// The screen size is passed through, so the mapping is checked on both a 4:3 and a 16:9
		// screen.
		Player p = Game.Menu(out _, w, h);
		Game.ToDrill(p, "EasyButton");
		GameObject frame = p.Find("StringPanel/0(Clone)");
		// The UI camera's WorldToScreenPoint gives the frame's centre in screen pixels, with y up.
		Camera cam = ((ScenePlay)UnityEngine.Object.FindObjectOfType(typeof(ScenePlay))).uiCamera.GetComponent<Camera>();
		Vector3 c = cam.WorldToScreenPoint(frame.transform.position);
		List<Rect> boxes = ((TegakiManager2)UnityEngine.Object.FindObjectOfType(typeof(TegakiManager2))).boundingBoxes;
		Assert.Single(boxes);
		// The rectangle is in the recognizer's pixels (y down).
		var centre = new Vector2(c.x, h - c.y);
		// For example, on the 768-high screen a centre at screen y 500 is tested as y 268.
		Assert.True(boxes[0].Contains(centre), boxes[0] + " lacks " + centre);
		var mid = new Vector2(boxes[0].x + boxes[0].width / 2, boxes[0].y + boxes[0].height / 2);
		// The rectangle's own middle must also lie within an eighth of its width of the frame's
		// centre, so merely overlapping it is not enough.
		Assert.True(Vector3.Distance(mid, centre) < boxes[0].width / 8, boxes[0] + " off " + centre);
		// ... and is as wide as the frame shows on the screen.
		float shown = cam.WorldToScreenPoint(frame.transform.TransformPoint(new Vector3(0.5f, 0, 0))).x
			- cam.WorldToScreenPoint(frame.transform.TransformPoint(new Vector3(-0.5f, 0, 0))).x;
		Assert.True(Math.Abs(shown - boxes[0].width) < 1, boxes[0] + " vs " + shown);
	}

	[Fact] public void Input_frame_rect_holds_the_frame_centre_1024x768() => Fresh.Run(() => FrameRectHoldsFrameCentre(1024, 768));
	[Fact] public void Input_frame_rect_holds_the_frame_centre_1280x720() => Fresh.Run(() => FrameRectHoldsFrameCentre(1280, 720));

	[Fact]
	public void Focused_input_frame_keeps_blinking_between_its_two_reds() => Fresh.Run(() => {
		Player p = Game.Menu(out _);
		Game.ToDrill(p, "EasyButton");
		UITexture frame = p.Find("StringPanel/0(Clone)").GetComponent<UITexture>();
		// One red value is kept per frame, so each step can be checked against the one before.
		var reds = new List<float>();
		for (int i = 0; i < 90; i++)
		{
			Host.Frame();
			// On every frame, red stays between 0.75 and 1 (with 0.001 of slack) and green is
			// exactly 0.
			Assert.True(frame.color.r >= 0.749f && frame.color.r <= 1.001f && frame.color.g == 0f, frame.color.ToString());
			// Smoothly, back and forth: no jump back to the start.
			Assert.True(i == 0 || Math.Abs(frame.color.r - reds[i - 1]) < 0.02f, "jump at " + i);
			reds.Add(frame.color.r);
		}
		// Each second it runs from one red to the other, and on.
		for (int s = 0; s < 3; s++)
		{
			// Thirty frames are treated as one second, so the 90 frames make three seconds, and
			// each must sweep more than 0.2 of red.
			List<float> sec = reds.GetRange(s * 30, 30);
			Assert.True(sec.Max() - sec.Min() > 0.2f, "second " + s);
		}
		// Across all 90 frames both ends are reached, one near 0.75 and one near 1.
		Assert.True(reds.Min() < 0.76f && reds.Max() > 0.99f);
	});

	// ---- jobs 18-21 ----

	[Fact]
	public void TegakiManager_draws_strokes_on_its_collider_recognizes_and_clears() => Fresh.Run(() => {
		TegakiManager tm = null;
		Scene(() => {
			// On a 1024x768 screen, orthographicSize 384 and a camera at (512, 384) make one world
			// unit one screen pixel, because 384 * 4/3 = 512 is the half-width.
			Camera sc = Kit.Add<Camera>(Kit.Obj("ScreenCamera", null, 512, 384, -10), c => c.orthographicSize = 384);
			Camera tc = Kit.Add<Camera>(Kit.Obj("TegakiCamera", null));
			HandReconManager hr = Kit.Add<HandReconManager>(Kit.Obj("HandReconManager", null));
			GameObject pad = Kit.Obj("Pad", null, 512, 384);
			Kit.Box(pad, 400, 400);   // pixels 312..712 x 184..584
			// A second box centred at (150, 150) covers pixels 50..250 both ways and is the other
			// collider that strokes must not draw on.
			Kit.Box(Kit.Obj("Button", null, 150, 150), 200, 200);
			UILabel label = Kit.Label("Result", null, "", 0, 0, 100, 20);
			GameObject lines = Kit.Obj("Lines", null);
			tm = Kit.Add<TegakiManager>(pad, t => { t.screenCamera = sc; t.tegakiCamera = tc; t.root = lines.transform;
				t.lineMaterial = Kit.Mat(); t.handReconManager = hr; t.dbgLabel = label; });
		});
		Host.RunSeconds(0.2f);   // the recognizer starts
		Transform lineRoot = GameObject.Find("Lines").transform;
		UILabel result = GameObject.Find("Result").GetComponent<UILabel>();
		// "A": two legs, then the bar; then a stroke on another collider, which draws nothing.
		Player.Stroke(new Vector2(400, 250), new Vector2(438, 350), new Vector2(476, 450), new Vector2(514, 350), new Vector2(552, 250));
		Player.Stroke(new Vector2(435, 340), new Vector2(476, 340), new Vector2(517, 340));
		Player.Stroke(new Vector2(100, 100), new Vector2(150, 150), new Vector2(200, 200));
		Assert.Equal(2, lineRoot.childCount);

		// Starting recognition shows the waiting text at once, and the answer arrives within 0.2
		// seconds as JSON whose STRING is A.
		tm.onReconStart(null);
		Assert.Equal("-- 認識中 --", result.text);
		Host.RunSeconds(0.2f);
		Assert.StartsWith("{\"STRING\":\"A\"", result.text);

		// Clearing resets the label at once, but the lines are only gone after the next frame.
		tm.onReconClear(null);
		Assert.Equal("-----", result.text);
		Host.Frame();
		Assert.Equal(0, lineRoot.childCount);
		tm.onReconStart(null);   // the recognizer holds no ink now: an empty answer
		Host.RunSeconds(0.2f);
		Assert.Equal("", result.text);

		// A stroke lifted off the pad is still closed, so a clear takes it away.
		Player.Stroke(new Vector2(600, 300), new Vector2(700, 300), new Vector2(800, 300));
		Player.Stroke(new Vector2(400, 250), new Vector2(476, 450));
		tm.onReconClear(null);
		Host.Frame();
		Assert.Equal(0, lineRoot.childCount);
		// At the line limit nothing more is drawn; a clear makes room again.
		for (int i = 0; i < 1025; i++) Player.Stroke(new Vector2(400, 250), new Vector2(476, 450));
		tm.onReconClear(null);
		Host.Frame();
		Player.Stroke(new Vector2(400, 250), new Vector2(476, 450));
		Player.Stroke(new Vector2(400, 250), new Vector2(476, 450));
		// After the clear, the second new line is named Line1, so line names count again from the
		// clear.
		Assert.Equal("Line1", lineRoot.GetChild(1).name);   // the first was closed and counted
	});

	[Fact]
	public void SenseiComp_stamp_ends_at_its_size_when_appealed_again() => Fresh.Run(() => {
		Game.Capture();
		Prefabs.Register();
		// The SenseiComp prefab is made in the GUI group at the origin, and one frame runs before
		// the stamp's scale is read as its rest size.
		GameObject go = ResourceManager.PrefabLoadAndInstantiate(def.c_PrefabPath + "SenseiComp", ResourceManager.eGroup.GUI, Vector3.zero);
		Host.Frame();
		Transform stamp = go.GetComponent<SenseiComp>().stampSp.transform;
		Vector3 size = stamp.localScale;
		int done = 0;
		go.GetComponent<SenseiComp>().Appeal(() => done++);
		Host.RunSeconds(1);
		go.GetComponent<SenseiComp>().Appeal(() => done++);   // while the stamp still shrinks
		Host.RunSeconds(3.5f);
		// Only one of the two callbacks has run 4.5 seconds after the first Appeal, and the stamp
		// ends at its rest scale rather than where the second Appeal caught it.
		Assert.Equal(1, done);
		Assert.Equal(size, stamp.localScale);
	});

	[Fact]
	public void LWFTest_logs_size_and_Top_restarts_Next_steps() => Fresh.Run(() => {
		// LWFTest loads with lwfName lwf/apple, and its size reaches the log after one frame.
		StringBuilder log = Scene(() => Kit.Add<LWFTest>(Kit.Obj("LWFTest", null), l => l.lwfName = "lwf/apple"));
		Host.Frame();
		Assert.Contains("Size = 720, 480", log.ToString());
		Host.RunSeconds(2.1f);
		Assert.Equal(1, Game.Lines(log, "appeal_end"));   // the appeal played

		Host.ClickGui("Top");
		// After Top, the appeal ends again between 1.9 and 2.1 seconds later, so Top restarts it
		// from the beginning.
		Host.RunSeconds(1.9f);
		Assert.Equal(1, Game.Lines(log, "appeal_end"));
		Host.RunSeconds(0.2f);
		Assert.Equal(2, Game.Lines(log, "appeal_end"));

		// Top and Next together: frame 1, stopped; then Next steps one frame a press up to 59.
		Host.ClickGui("Top");
		Host.ClickGui("Next");
		Host.RunSeconds(3);
		int presses = 0;
		// Each pass presses Next and runs a frame until a third appeal_end appears, and the cap of
		// 100 stops the loop if none ever does.
		while (Game.Lines(log, "appeal_end") == 2 && presses < 100) { Host.ClickGui("Next"); Host.Frame(); presses++; }
		// Starting from frame 1, 58 steps reach frame 59, where the appeal ends.
		Assert.Equal(58, presses);
	});

	[Fact]
	public void TouchManager_sends_touches_and_the_mouse_to_its_target() => Fresh.Run(() => {
		Ear ear = null, own = null;
		Scene(() => {
			Camera cam = Kit.Add<Camera>(Kit.Obj("Camera", null));
			ear = Kit.Add<Ear>(Kit.Obj("Target", null));
			// This manager sends to the Ear on Target, while the second manager has no target and
			// reads the same input, so both Ears must hear the same list.
			Kit.Add<TouchManager>(Kit.Obj("TM", null), t => { t.camera = cam; t.Target = ear.gameObject; });
			GameObject self = Kit.Obj("TMSelf", null);   // no target: it tells itself
			own = Kit.Add<Ear>(self);
			Kit.Add<TouchManager>(self, t => t.camera = cam);
		});
		// Each call sets one touch at (x, 20) with no mouse button, then runs a frame.
		void Touch(float x, TouchPhase ph, int id = 0) { Host.SetInput(new[] { new Touch(id, new Vector2(x, 20), ph) }, Vector3.zero, false); Host.Frame(); }
		// Each call sets no touches and puts the mouse at (x, 50) with its button up or down, then
		// runs a frame.
		void Mouse(float x, bool down) { Host.SetInput(new Touch[0], new Vector3(x, 50, 0), down); Host.Frame(); }
		// Moving from x 10 to 15 gives a delta of 5, and the Stationary frame gives a delta of 0.
		Touch(10, TouchPhase.Began); Touch(15, TouchPhase.Moved); Touch(15, TouchPhase.Stationary); Touch(15, TouchPhase.Ended);
		// A cancel reports only the finger id, here 3.
		Touch(30, TouchPhase.Canceled, 3);
		Host.Frame();
		// The mouse acts as a single touch: down at 100 begins, down at 110 presses with delta 10,
		// the release at 110 ends, and the move to 120 with the button up sends nothing.
		Mouse(100, true); Mouse(110, true); Mouse(110, false); Mouse(120, false);
		Assert.Equal(new[] { "begin 10,20 d0", "press 15,20 d5 Moved", "press 15,20 d0 Stationary", "end 15,20 Ended", "cancel 3",
			"begin 100,50 d0", "press 110,50 d10 Moved", "end 110,50 Ended" }, ear.Heard);
		// The manager without a target told its own Ear the same eight messages.
		Assert.Equal(ear.Heard, own.Heard);
	});

	[Fact]
	public void AutoScreenSize_sets_the_root_height_or_the_camera_size() => Fresh.Run(() => {
		Host.SetScreen(1280, 720);
		Scene(() => {
			Kit.Add<AutoScreenSize>(Kit.Add<UIRoot>(Kit.Obj("Root", null)).gameObject);
			Kit.Add<AutoScreenSize>(Kit.Add<Camera>(Kit.Obj("Cam", null)).gameObject, a => a.screenHeight = 600);
		});
		Host.Frame();
		Assert.Equal(432, GameObject.Find("Root").GetComponent<UIRoot>().manualHeight);   // 768 * 720/1280
		// The camera gets half of its screenHeight, so 600 / 2 = 300.
		Assert.Equal(300f, GameObject.Find("Cam").GetComponent<Camera>().orthographicSize);
		Assert.Equal(new Vector3(640, 360, 0), AutoScreenSize.ScreenToWorld(new Vector3(1280, 720, 0)));   // 1280x720 layout
		// No frame runs after the change, so ScreenToWorld must read the new screen size by
		// itself.
		Host.SetScreen(1024, 768);
		Assert.Equal(new Vector3(-240, -180, 0), AutoScreenSize.ScreenToWorld(Vector3.zero));   // 480x360 layout
	});

	[Fact]
	public void UIRootScale_keeps_its_layout_inside_the_screen() => Fresh.Run(() => {
		Host.SetScreen(1024, 768);
		Scene(() => Kit.Add<UIRootScale>(Kit.Add<UIRoot>(Kit.Obj("Root", null)).gameObject));
		Host.Frame();
		UIRoot root = GameObject.Find("Root").GetComponent<UIRoot>();
		// 1280x720 on a 4:3 screen: the width rules, so 960 units high.
		Assert.Equal(UIRoot.Scaling.FixedSize, root.scalingStyle);
		// 1280 / 1024 * 768 = 960, so the root grows taller to fit the 1280-wide layout onto the
		// 1024-wide screen.
		Assert.Equal(960, root.manualHeight);
		Assert.Equal(1, root.minimumHeight);
		Assert.Equal(int.MaxValue, root.maximumHeight);
		Host.SetScreen(1920, 1080);
		Host.Frame();
		// On a 16:9 screen the height rules, and the layout keeps its own 720.
		Assert.Equal(720, root.manualHeight);
	});

	[Fact]
	public void UIAutoLayout_stretches_and_aligns_its_sprites() => Fresh.Run(() => {
		Host.SetScreen(1024, 768);
		Scene(() => {
			UIRoot r = Kit.Add<UIRoot>(Kit.Obj("Root", null), x => x.manualHeight = 768);
			Kit.Add<UIAutoLayout>(Kit.Sprite("Bar", null, "s", 0, 0, 10, 40).gameObject,
				l => { l.uiRoot = r; l.scaleMatchW = true; l.alignLeft = true; l.alignTop = true; });
			Kit.Add<UIAutoLayout>(Kit.Sprite("Corner", null, "s", 0, 0, 100, 50).gameObject,
				l => { l.alignRight = true; l.alignBottom = true; });
		});
		Host.Frame();
		Transform bar = GameObject.Find("Bar").transform, corner = GameObject.Find("Corner").transform;
		// The root shows 768.5 units high and 768.5 * 4/3 + 0.5 wide.
		Assert.Equal(1025.1667f, bar.localScale.x, 3);
		// Aligned left and top, the bar sits half that width and half of 768.5 from the centre,
		// giving -512.5833 and 384.25.
		Assert.Equal(-512.5833f, bar.localPosition.x, 3);
		Assert.Equal(384.25f, bar.localPosition.y, 3);
		// 412 = 512 - 100 and -334 = -384 + 50, so the corner is its full 100x50 size in from the
		// bottom-right of the screen.
		Assert.Equal(new Vector3(412, -334, 0), corner.localPosition);   // 1024x768 without a root
		Host.SetScreen(1280, 720);
		Host.Frame();
		// At 1280x720 the width becomes 768.5 * 16/9 + 0.5 = 1366.7222.
		Assert.Equal(1366.7222f, bar.localScale.x, 3);
	});

	[Fact]
	public void ReverseMode_turns_once_per_change_and_flips_anchors() => Fresh.Run(() => {
		Ear ear = null;
		Scene(() => {
			ear = Kit.Add<Ear>(Kit.Obj("Ear", null));
			GameObject w = Kit.Obj("Widget", null);
			Kit.Add<UIAnchor>(w, a => { a.side = UIAnchor.Side.TopLeft; a.relativeOffset = new Vector2(0.1f, 0.2f); });
			Kit.Add<ReverseMode>(w, r => { r.onChangeTarget = ear.gameObject; r.onChangeMethod = "onRev"; });
			GameObject p = Kit.Obj("Panel", null);
			Kit.Add<UIPanel>(p);
			Kit.Add<UIAnchor>(p, a => { a.side = UIAnchor.Side.Right; a.relativeOffset = new Vector2(0.1f, 0); });
			Kit.Add<ReverseMode>(p);
		});
		Host.Frame();
		UIAnchor wa = GameObject.Find("Widget").GetComponent<UIAnchor>(), pa = GameObject.Find("Panel").GetComponent<UIAnchor>();
		Assert.Empty(ear.Heard);
		// isReverse is static and shared by every ReverseMode, so the test sets it back to false
		// before it ends.
		ReverseMode.isReverse = true;
		Host.RunSeconds(0.2f);
		// Within 0.2 seconds the widget rotates 180 degrees, its side moves to the opposite corner
		// and both parts of its offset are negated.
		Assert.Equal(180f, wa.transform.localEulerAngles.z, 3);
		Assert.Equal(UIAnchor.Side.BottomRight, wa.side);
		Assert.Equal(new Vector2(-0.1f, -0.2f), wa.relativeOffset);
		Assert.Equal(UIAnchor.Side.Left, pa.side);
		Assert.Equal(new Vector2(0.1f, 0), pa.relativeOffset);   // a panel keeps its offset
		// There is one onRev per change, because only the widget's ReverseMode names the Ear.
		Assert.Single(ear.Heard);
		ReverseMode.isReverse = false;
		// Turning back needs only one frame and restores the angle, side and offset, with a second
		// onRev.
		Host.Frame();
		Assert.Equal(0f, wa.transform.localEulerAngles.z, 3);
		Assert.Equal(UIAnchor.Side.TopLeft, wa.side);
		Assert.Equal(new Vector2(0.1f, 0.2f), wa.relativeOffset);
		Assert.Equal(2, ear.Heard.Count);
	});

	[Fact]
	public void MeshTest_builds_a_unit_quad_of_two_triangles() => Fresh.Run(() => {
		// The test adds only MeshTest and expects a MeshRenderer and a MeshFilter on the object
		// after one frame.
		Scene(() => Kit.Add<MeshTest>(Kit.Obj("Quad", null)));
		Host.Frame();
		GameObject q = GameObject.Find("Quad");
		Assert.NotNull(q.GetComponent<MeshRenderer>());
		Mesh m = q.GetComponent<MeshFilter>().mesh;
		// The corners go counter-clockwise from the origin, and triangles 0-1-2 and 0-2-3 share
		// the diagonal from vertex 0 to vertex 2.
		Assert.Equal(new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) }, m.vertices);
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, m.triangles);
	});

	[Fact]
	public void LoadingIconRotation_steps_45_degrees_each_tenth_of_a_second() => Fresh.Run(() => {
		Scene(() => Kit.Add<LoadingIconRotation>(Kit.Obj("Icon", null)));
		Transform icon = GameObject.Find("Icon").transform;
		for (int k = 1; k <= 24; k++)
		{
			Host.Frame();
			// Frames count as a thirtieth of a second, so each 45-degree step spans three frames:
			// frames 1-3 want 315, frames 4-6 want 270, and frame 24 comes back to 0.
			float want = ((-45 * (1 + (k - 1) / 3)) % 360 + 360) % 360;
			// Both angles are folded into 0..360, so -45 and 315 compare equal.
			Assert.Equal(want, (icon.localEulerAngles.z % 360 + 360) % 360, 2);
		}
	});

	// The colour that the renderer shows: its property block's _Color.
	static Color Shown(Renderer r)
	{
		const System.Reflection.BindingFlags F = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		// block and values are internal fields, which reflection reaches through NonPublic.
		object block = typeof(Renderer).GetField("block", F).GetValue(r);
		var values = (Dictionary<string, object>)typeof(MaterialPropertyBlock).GetField("values", F).GetValue(block);
		return (Color)values["_Color"];
	}

	[Fact]
	public void MaterialColorSet_shows_its_colour_and_fades() => Fresh.Run(() => {
		MaterialColorSet set = null;
		Scene(() => {
			GameObject go = Kit.Obj("Fade", null);
			Kit.Add<MeshRenderer>(go, r => r.sharedMaterial = Kit.Mat());
			set = Kit.Add<MaterialColorSet>(go, m => m.color = Color.red);
			Kit.Add<MaterialColorSet>(Kit.Obj("NoRenderer", null));
		});
		Host.Frame();
		MeshRenderer mr = set.GetComponent<MeshRenderer>();
		Near(Color.red, Shown(mr));
		Assert.Null(GameObject.Find("NoRenderer"));   // nothing to colour: the object goes
		// A colour set later shows after the next frame.
		set.color = Color.blue;
		Host.Frame();
		Near(Color.blue, Shown(mr));

		set.FadeIn_Start(Color.black, 1f);   // black to clear
		// Halfway through the one-second fade, alpha is 0.5, and after 1.1 seconds the fade has
		// ended at clear.
		Host.RunSeconds(0.5f);
		Near(new Color(0, 0, 0, 0.5f), Shown(mr));
		Host.RunSeconds(0.6f);
		Near(Color.clear, Shown(mr));
		set.FadeOut_Start(new Color(0, 1, 0, 1), 0.5f);   // clear to green
		// 0.3 of the 0.5 seconds gives alpha 0.3 / 0.5 = 0.6, and after 0.8 seconds the colour
		// holds at full green.
		Host.RunSeconds(0.3f);
		Near(new Color(0, 1, 0, 0.6f), Shown(mr));
		Host.RunSeconds(0.5f);
		Near(new Color(0, 1, 0, 1), Shown(mr));
	});

	[Fact]
	public void AutoDestroy_after_its_time_and_DontDestroy_outlives_a_scene_load() => Fresh.Run(() => {
		Scene(() => {
			Kit.Add<AutoDestroy>(Kit.Obj("Timed", null), a => a.Timer = 0.5f);
			Kit.Add<DontDestroy>(Kit.Obj("Kept", null));
			Kit.Obj("Plain", null);
		});
		// With a Timer of 0.5, the object is still present at 0.45 seconds and gone by 0.55.
		Host.RunSeconds(0.45f);
		Assert.NotNull(GameObject.Find("Timed"));
		Host.RunSeconds(0.1f);
		Assert.Null(GameObject.Find("Timed"));

		// Loading another scene removes the plain object, while the DontDestroy one stays.
		Host.RegisterScene("next", () => Kit.Obj("New", null));
		Host.LoadScene("next");
		Assert.NotNull(GameObject.Find("Kept"));
		Assert.Null(GameObject.Find("Plain"));
	});

	[Fact]
	public void UISliceImageButton_swaps_colours_while_pressed() => Fresh.Run(() => {
		Color bg = new Color(0.8f, 0.2f, 0.4f, 1), text = new Color(0.1f, 0.3f, 0.5f, 1), outline = new Color(0.5f, 0.5f, 0.5f, 1);
		GameObject Button(string name, Action<UISliceImageButton> set)
		{
			GameObject b = Kit.Obj(name, null);
			Kit.Sprite("Bg", b, "s", 0, 0, 10, 10).color = bg;
			UILabel l = Kit.Label("Label", b, "x", 0, 0, 10, 10);
			l.color = text; l.effectColor = outline;
			Kit.Add(b, set);
			return b;
		}
		GameObject auto = null, fixedColours = null;
		Scene(() => {
			// Auto colour reverses the sprite colour while the button is pressed, and the label
			// takes the textColorR and outlineColorR colours.
			auto = Button("Auto", s => { s.isEnableButtonColorChange = true; s.isAutoButtonColor = true;
				s.textColorR = Color.yellow; s.outlineColorR = Color.red; });
			fixedColours = Button("Fixed", s => s.isEnableTextColorChange = false);
		});
		UISprite aBg = auto.GetComponentInChildren<UISprite>();
		UILabel aLabel = auto.GetComponentInChildren<UILabel>();
		auto.SendMessage("OnPress", true);
		Near(new Color(0.2f, 0.8f, 0.6f, 1), aBg.color);   // the reverse of (0.8, 0.2, 0.4)
		Near(Color.yellow, aLabel.color);
		Near(Color.red, aLabel.effectColor);
		auto.SendMessage("OnPress", false);
		// Release restores every original colour to within 0.002.
		Near(bg, aBg.color);
		Near(text, aLabel.color);
		Near(outline, aLabel.effectColor);

		// With isEnableTextColorChange off and no auto colours set, pressing leaves both the
		// sprite and the label unchanged.
		fixedColours.SendMessage("OnPress", true);
		Near(bg, fixedColours.GetComponentInChildren<UISprite>().color);
		Near(text, fixedColours.GetComponentInChildren<UILabel>().color);
	});

	[Fact]
	public void UIButtonLongpress_sends_after_its_hold_or_on_a_click() => Fresh.Run(() => {
		Ear ear = null, self = null;
		GameObject hold = null, tip = null, click = null;
		Scene(() => {
			ear = Kit.Add<Ear>(Kit.Obj("Ear", null));
			tip = Kit.Obj("Tip", null);
			hold = Kit.Obj("Hold", null);
			// The held button sends onDo to the Ear with itself as sender, and it shows the tip
			// while held.
			Kit.Add<UIButtonLongpress>(hold, l => { l.target = ear.gameObject; l.functionName = "onDo"; l.tooltip = tip; });
			click = Kit.Obj("Click", null);
			self = Kit.Add<Ear>(click);
			Kit.Add<UIButtonLongpress>(click, l => { l.enableLongpress = false; l.functionName = "onDo"; });
		});
		Host.Frame();
		Assert.False(tip.activeSelf);
		hold.SendMessage("OnPress", true);
		Assert.True(tip.activeSelf);
		// The hold fires between 2.9 and 3.1 seconds after the press, names the button as sender
		// and hides the tip.
		Host.RunSeconds(2.9f);
		Assert.Empty(ear.Heard);
		Host.RunSeconds(0.2f);
		Assert.Equal(new[] { "do Hold" }, ear.Heard);
		Assert.False(tip.activeSelf);
		Host.RunSeconds(1);
		hold.SendMessage("OnPress", false);
		hold.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);   // the click that ends a long press sends nothing
		Host.Frame();
		Assert.Single(ear.Heard);
		// A press let go too soon sends nothing.
		hold.SendMessage("OnPress", true);
		// One second of holding is short of the hold time.
		Host.RunSeconds(1);
		Player.Click(hold);
		Host.RunSeconds(3);
		Assert.Single(ear.Heard);

		// With enableLongpress off and no target, holding past 3 seconds sends nothing, and only
		// the click sends, to the Ear on the button itself.
		click.SendMessage("OnPress", true);
		Host.RunSeconds(3.5f);
		Assert.Empty(self.Heard);
		click.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Assert.Equal(new[] { "do Click" }, self.Heard);
	});

	[Fact]
	public void UIButtonShortcutKey_key_acts_as_the_button() => Fresh.Run(() => {
		Ear ear = null;
		Scene(() => {
			ear = Kit.Add<Ear>(Kit.Obj("Ear", null));
			GameObject b = Kit.Obj("Return", null);
			// The button is made to send onDo to the Ear, as the heard "do Return" shows.
			Kit.Message(b, ear.gameObject, "onDo");
			Kit.Add<UIButtonShortcutKey>(b);
		});
		// Each call sets Escape held or not, with no touches or mouse button, then runs a frame.
		void Key(bool down) { Host.SetInput(new Touch[0], Vector3.zero, false, down ? new[] { KeyCode.Escape } : new KeyCode[0]); Host.Frame(); }
		Key(false);
		Key(true); Key(true);   // held: one push
		Assert.Equal(new[] { "do Return" }, ear.Heard);
		// tempDisable is static, so it is set back to false for the last press, and while it is
		// set a fresh press sends nothing.
		UIButtonShortcutKey.tempDisable = true;
		Key(false); Key(true);
		Assert.Single(ear.Heard);
		UIButtonShortcutKey.tempDisable = false;
		Key(false); Key(true);
		Assert.Equal(2, ear.Heard.Count);
	});

	[Fact]
	public void UIButtonSoundHelper_plays_its_sound_on_its_trigger() => Fresh.Run(() => {
		GameObject b = null;
		Scene(() => {
			Kit.SoundHelperObj();
			b = Kit.Obj("Button", null);
			Kit.Add<UIButtonSoundHelper>(b, h => { h.soundType = SoundHelper.eType.Select; h.trigger = UIButtonSoundHelper.Trigger.OnRelease; h.pitch = 1.5f; });
		});
		Host.Frame();
		SoundHelper sh = GameObject.Find("SoundHelper").GetComponent<SoundHelper>();
		// Playing means that one of the SoundHelper's AudioSources is playing its Select clip at
		// pitch 1.5.
		bool Playing() { return Array.Exists(sh.GetComponents<AudioSource>(), a => a.isPlaying && a.clip == sh.Select && a.pitch == 1.5f); }
		b.SendMessage("OnPress", true);
		b.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// With the OnRelease trigger, the press and the click stay silent, and only the release
		// plays.
		Assert.False(Playing());
		b.SendMessage("OnPress", false);
		Assert.True(Playing());
	});

	[Fact]
	public void UIScrollBarArrow_steps_the_bar_by_one_hidden_row() => Fresh.Run(() => {
		UIScrollBar bar = null;
		Scene(() => {
			GameObject a = Kit.Obj("Arrows", null);
			bar = Kit.Add<UIScrollBar>(Kit.Obj("Bar", a));
			UIGrid grid = Kit.Add<UIGrid>(Kit.Obj("Grid", a), g => { g.maxPerLine = 10; g.cellHeight = 90; });
			// 360 / 90 = 4 rows fit the clip's height.
			UIPanel panel = Kit.Add<UIPanel>(Kit.Obj("Clip", a), p => p.clipRange = new Vector4(0, 0, 460, 360));
			UIImageButton up = Kit.Add<UIImageButton>(Kit.Obj("Up", a)), down = Kit.Add<UIImageButton>(Kit.Obj("Down", a));
			Kit.Add<UIScrollBarArrow>(a, s => { s.scrollPanel = panel; s.scrollBar = bar; s.scrollGrid = grid; s.upArrow = up; s.downArrow = down; });
		});
		Host.Frame();
		GameObject upB = GameObject.Find("Up"), downB = GameObject.Find("Down");
		// Ten rows, four shown: six steps of 1/6.
		Player.Click(downB);
		Assert.Equal(1f / 6, bar.scrollValue, 4);
		// Two ups from 1/6 stop at 0 rather than going below.
		Player.Click(upB); Player.Click(upB);
		Assert.Equal(0f, bar.scrollValue);
		// Seven downs from 0 stop at 1, one more than the six steps.
		for (int i = 0; i < 7; i++) Player.Click(downB);
		Assert.Equal(1f, bar.scrollValue);
		Player.Click(upB);
		// One up from the bottom gives 1 - 1/6 = 5/6.
		Assert.Equal(5f / 6, bar.scrollValue, 4);
	});
}
