/*
 * Drives the title scene through a simulated player and checks the menu, mode list, difficulty and
 * drill lists, options, purchases, restore and the back key. Helpers open the menu from Game.Menu
 * and tap through to the mode list or option panel, waiting out each transition; the other helpers
 * assert that a tap landed or read a label, crown sprite or the loading cover. Store behaviour is
 * set on GoogleIAB test hooks before the scene opens. Results are checked on screen and in
 * PlayerPrefs or Config.
 */
using System.Text;
using UnityEngine;
using Xunit;

// The title scene's jobs (SCOPE.md 1-10) through the player, then the purchase, restore, long press
// and back key rules they rest on.
public class TitleTests
{
	const string Set1 = "jp.co.zaldevik.mojigakien.item.alphabet000";	// modes 2 and 3, product index 2
	const string Set2L = "jp.co.zaldevik.mojigakien.item.alphabet001";	// mode 4, index 4
	const string Set2S = "jp.co.zaldevik.mojigakien.item.alphabet002";	// mode 5, index 5

	/// <summary>
	/// Taps Start from the menu, then waits two seconds so the mode list has finished appearing
	/// before a test touches it; the log comes from Game.Menu for tests that search it.
	/// </summary>
	static Player Modes(out StringBuilder log)
	{
		Player p = Game.Menu(out log);
		Assert.True(p.Tap("StartButton"));
		p.Wait(2);
		return p;
	}

	/// <summary>
	/// Like Modes but opens the option panel, which needs only one second to appear.
	/// </summary>
	static Player Options(out StringBuilder log)
	{
		Player p = Game.Menu(out log);
		Assert.True(p.Tap("OptionButton"));
		p.Wait(1);
		return p;
	}

	// A hold just past the three seconds that start a purchase, and a second for what it opens.
	static void LongPress(Player p, string mode)
	{
		Assert.True(p.Hold(mode, 3.1f));
		p.Wait(1);
	}

	/// <summary>
	/// A false result from p.Tap means the button could not be hit, and the failure names it. The
	/// default 1.5 s covers most panel changes; a wait of 0 lets checkboxes and scroll arrows be
	/// checked at once.
	/// </summary>
	static void Tap(Player p, string name, float wait = 1.5f)
	{
		Assert.True(p.Tap(name), name + " is covered");
		p.Wait(wait);
	}

	/// <summary>
	/// Tests also pass child paths such as "02AlphabetLA1Button/yen" to check a badge under a
	/// button.
	/// </summary>
	static bool Shows(Player p, string name) { return p.Find(name) != null; }

	// The message of the dialog that shows, or null.
	static string Message(Player p)
	{
		// No label means no dialog is open, which is why tests compare against null after closing
		// one.
		GameObject m = p.Find("MessageLabel");
		return m == null ? null : m.GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Reads the Icon child's sprite under the drill's button; it throws if the drill is not
	/// listed, so call it only while the drill list is open.
	/// </summary>
	static string Crown(Player p, string drill) { return p.Find(drill).transform.Find("Icon").GetComponent<UISprite>().spriteName; }

	/// <summary>
	/// The Fade collider blocks taps while the cover is up, and the Icon sprite is its spinner; the
	/// two are checked separately because the back key raises the cover without the spinner.
	/// </summary>
	static Transform Cover() { return GameObject.Find("Loading(Clone)").transform; }

	// ---- jobs ----

	[Fact]
	public void Start_loads_the_movies_lifts_the_cover_and_opens_the_menu_with_its_sound() => Fresh.Run(() => {
		// Starts from scene load rather than the menu, so the cover can be seen while the movies
		// load.
		Player p = Game.Start(out StringBuilder log);
		// Two frames at 30 fps, early enough that loading has not finished.
		p.Wait(2f / 30);
		Assert.True(Cover().Find("Fade").GetComponent<BoxCollider>().enabled);	// covered while loading
		Assert.True(Cover().Find("Icon").GetComponent<UISprite>().enabled);

		AudioSource[] tracks = GameObject.Find("SoundHelper").GetComponents<AudioSource>();
		float loaded = -1, sound = -1, menu = -1;
		// Samples once per 1/30 s frame for up to three seconds of game time, noting the first
		// frame the cover lifts, any effect track starts and Start appears; the ranges below allow
		// about three frames either way.
		while (Time.time < 3 && menu < 0) {
			p.Wait(1f / 30);
			if (loaded < 0 && !Cover().Find("Fade").GetComponent<BoxCollider>().enabled) loaded = Time.time;
			// Track 0 carries the looping title music checked at the end, so sound effects are
			// looked for from index 1.
			for (int i = 1; i < tracks.Length; i++) if (sound < 0 && tracks[i].isPlaying) sound = Time.time;
			if (Shows(p, "StartButton")) menu = Time.time;
		}
		Assert.Equal(4, Game.Lines(log, "onLoaded"));	// the background and the three title movies
		Assert.InRange(loaded, 0, 0.2f);
		Assert.False(Cover().Find("Icon").GetComponent<UISprite>().enabled);
		Assert.InRange(sound - loaded, 0.9f, 1.1f);	// the menu sound halfway
		Assert.InRange(menu - loaded, 1.9f, 2.1f);		// the menu after two seconds
		Assert.True(tracks[0].isPlaying);
		Assert.Equal("bgm_title", tracks[0].clip.name);
		Assert.True(tracks[0].loop);
	});

	[Fact]
	public void Mode_list_shows_free_and_locked_modes_scrolls_and_goes_back() => Fresh.Run(() => {
		Player p = Modes(out _);
		Assert.False(Shows(p, "StartButton"));
		foreach (string free in new[] { "00AlphabetLButton", "01AlphabetSButton" }) {
			Assert.True(Shows(p, free));
			Assert.False(Shows(p, free + "/yen"));
		}
		// Large-letter locked modes stay visible with a yen badge, unlike the hidden small-letter
		// sets below.
		foreach (string locked in new[] { "02AlphabetLA1Button", "04AlphabetLA2Button" })
			Assert.Equal("mj_yen", p.Find(locked + "/yen").GetComponent<UISprite>().spriteName);
		Assert.False(Shows(p, "03AlphabetSA1Button"));	// small-letter sets: hidden until bought
		Assert.False(Shows(p, "05AlphabetSA2Button"));

		// Six rows, four visible: each arrow moves the bar by half.
		UIScrollBar bar = p.Find("ScrollBar").GetComponent<UIScrollBar>();
		// A wait of 0 checks the bar immediately after the tap.
		Tap(p, "DownArrow", 0);
		Assert.Equal(0.5f, bar.scrollValue);
		Tap(p, "DownArrow", 0);
		// Already at 1, this third tap must leave the bar there, so the value clamps rather than
		// wrapping.
		Tap(p, "DownArrow", 0);
		Assert.Equal(1f, bar.scrollValue);
		Tap(p, "UpArrow", 0);
		Assert.Equal(0.5f, bar.scrollValue);

		Tap(p, "ReturnButton", 2);
		Assert.True(Shows(p, "StartButton"));
		Assert.False(Shows(p, "00AlphabetLButton"));
		// Gives the menu time to settle before Start is tapped again.
		p.Wait(1);
		Tap(p, "StartButton", 2);
		p.Key("Escape");	// the back key is the Return button here, not quit
		p.Wait(2);
		Assert.True(Shows(p, "StartButton"));
		Assert.False(Shows(p, "00AlphabetLButton"));
		Assert.False(Host.QuitRequested);
	});

	[Fact]
	public void Holding_a_locked_mode_buys_it_after_the_confirm_dialog() => Fresh.Run(() => {
		// The registered title and price are what the confirm message is built from; with purchase
		// response 0 the purchase is expected to succeed.
		GoogleIAB.testAddProduct(Set1, "ABC words 1", "¥120");
		GoogleIAB.testSetPurchaseResponse(0);
		Player p = Modes(out _);
		LongPress(p, "02AlphabetLA1Button");
		Assert.Equal("Confirm", p.Find("TitleLabel").GetComponent<UILabel>().text);
		Assert.Equal("Buy ABC words 1 for ¥120?", Message(p));
		Assert.True(Shows(p, "No"));

		Tap(p, "Yes");
		Assert.Null(Message(p));
		Assert.False(Shows(p, "02AlphabetLA1Button/yen"));
		Assert.True(Shows(p, "03AlphabetSA1Button"));	// the same product unlocks the small set 1
		Assert.False(Shows(p, "03AlphabetSA1Button/yen"));
		// The saved flag is keyed by the product index, 2, not by the product id.
		Assert.Equal(1, PlayerPrefs.GetInt("bPurchased_2"));

		Tap(p, "02AlphabetLA1Button", 2);	// now a plain tap opens it
		Assert.True(Shows(p, "EasyButton"));
	});

	[Fact]
	public void Difficulty_buttons_open_the_drills_at_their_level_and_Return_goes_back() => Fresh.Run(() => {
		Player p = Modes(out _);
		// Drill 01 has 2 on Normal and 1 on the "Difficult" key that the Hard button reads, with
		// Easy unset. The expected crowns show the sprite number is the stored value plus one: 0
		// gives mj_crown_01, 1 gives mj_crown_02 and 2 gives mj_crown_03.
		Config.Set(Config.eProperty.bModeCleared, "AlphabetL_01_Normal", 2);
		Config.Set(Config.eProperty.bModeCleared, "AlphabetL_01_Difficult", 1);
		Tap(p, "00AlphabetLButton", 2);
		string[] buttons = { "EasyButton", "NormalButton", "HardButton" };
		string[] crowns = { "mj_crown_01", "mj_crown_03", "mj_crown_02" };
		// The arrays run in parallel: button i must show crown i and leave ScenePlay with sub mode
		// i and copybook flag i.
		def.eSubMode[] subModes = { def.eSubMode.One, def.eSubMode.Word, def.eSubMode.Word };
		bool[] copybook = { true, true, false };
		for (int i = 0; i < 3; i++) {
			Tap(p, buttons[i], 2);
			Assert.False(Shows(p, "EasyButton"));
			Assert.Equal(crowns[i], Crown(p, "A-E"));
			Assert.Equal(subModes[i], ScenePlay.subMode);	// what the play scene will use
			Assert.Equal(copybook[i], ScenePlay.copybookMode);
			Tap(p, "ReturnButton", 2);
			Assert.False(Shows(p, "A-E"));
		}
		Tap(p, "ReturnButton", 2);
		Assert.True(Shows(p, "00AlphabetLButton"));
		Assert.False(Shows(p, "EasyButton"));
	});

	[Fact]
	public void Drill_list_shows_progress_goes_back_and_starts_a_drill() => Fresh.Run(() => {
		Player p = Modes(out _);
		// Drill 02 is F-J, so A-E stays at value 0 and crown 01 while F-J shows crown 02.
		Config.Set(Config.eProperty.bModeCleared, "AlphabetL_02_Easy", 1);
		Tap(p, "00AlphabetLButton", 2);
		Tap(p, "EasyButton", 2);
		Assert.Equal("mj_crown_01", Crown(p, "A-E"));
		Assert.Equal("mj_crown_02", Crown(p, "F-J"));
		Assert.Equal(2, p.Find("ListGrid").transform.childCount);

		Tap(p, "ReturnButton", 2);
		Assert.True(Shows(p, "EasyButton"));
		Tap(p, "EasyButton", 2);
		// The tap raises the cover at once; four seconds lets the play scene finish loading.
		Tap(p, "A-E", 1);
		Assert.True(Cover().Find("Fade").GetComponent<BoxCollider>().enabled);
		p.Wait(4);
		Assert.Equal("play", Application.loadedLevelName);
		Assert.Null(GameObject.Find("SceneTitle"));
		Assert.NotNull(GameObject.Find("ScenePlay"));
		// The property joins mode, drill number and difficulty, so A-E on Easy gives
		// AlphabetL_01_Easy.
		Assert.Equal("AlphabetL_01_Easy", ScenePlay.currentDrillProperty);
	});

	[Fact]
	public void Options_show_the_saved_settings_and_OK_saves_them() => Fresh.Run(() => {
		Player p = Game.Menu(out _);
		// Values are set after the menu opens but before the panel does, so the panel must read
		// them when it opens. The Rotate checkbox shows the inverse of bDisableRotate, and level 2
		// shows as slider 1.0.
		Config.Set(Config.eProperty.bPenMode, false);
		Config.Set(Config.eProperty.bDisableRotate, false);
		Config.Set(Config.eProperty.nHanteiLevel, 2);
		Tap(p, "OptionButton", 1);
		Assert.False(p.Find("PenModeCheckbox").GetComponent<UICheckbox>().isChecked);
		Assert.True(p.Find("RotateCheckbox").GetComponent<UICheckbox>().isChecked);
		Assert.Equal(1f, p.Find("HanteiLevelSlider").GetComponent<UISlider>().sliderValue);

		// Turns pen mode on and Rotate off, which must save bDisableRotate as true; the slider at
		// 0.5 must save level 1.
		Tap(p, "PenModeCheckbox", 0);
		Tap(p, "RotateCheckbox", 0);
		p.Slide("HanteiLevelSlider", 0.5f);
		Tap(p, "OptionPanel(Clone)/OKButton", 1);
		Assert.False(Shows(p, "OptionPanel(Clone)"));

		Host.PrefsPath = Host.PrefsPath;	// read back what reached the file
		Assert.True(Config.BoolGet(Config.eProperty.bPenMode));
		Assert.True(Config.BoolGet(Config.eProperty.bDisableRotate));
		Assert.Equal(1, Config.IntGet(Config.eProperty.nHanteiLevel));
	});

	[Fact]
	public void Crown_clear_asks_then_resets_every_drill() => Fresh.Run(() => {
		Player p = Options(out _);
		// Keys from three modes and difficulties, so the reset is shown to reach every mode and
		// not just one.
		string[] keys = { "AlphabetL_01_Easy", "AlphabetS_02_Normal", "AlphabetSA2_02_Difficult" };
		foreach (string k in keys) Config.Set(Config.eProperty.bModeCleared, k, 2);

		Tap(p, "CrownClearButton", 1);
		Assert.Equal("Clear all crowns?", Message(p));
		Tap(p, "Cancel", 1);
		Assert.Null(Message(p));
		foreach (string k in keys) Assert.Equal(2, Config.IntGet(Config.eProperty.bModeCleared, k));

		Tap(p, "CrownClearButton", 1);
		Tap(p, "OK", 1);
		Assert.Null(Message(p));
		foreach (string k in keys) Assert.Equal(0, Config.IntGet(Config.eProperty.bModeCleared, k));
	});

	[Fact]
	public void Restore_unlocks_an_owned_purchase() => Fresh.Run(() => {
		// Registered as owned before the scene opens; Set2S is product index 5, which the flag
		// check below uses.
		GoogleIAB.testAddOwned(Set2S);
		Player p = Modes(out _);	// the mode list has been drawn once
		Tap(p, "ReturnButton", 3);
		Tap(p, "OptionButton", 1);
		Tap(p, "RestoreButton", 1);
		Assert.Equal("Your purchases have been restored.", Message(p));
		Host.PrefsPath = Host.PrefsPath;	// saved to the file
		Assert.True(Config.BoolGet(Config.eProperty.bPurchased, 5));
		Tap(p, "OK", 1);
		Tap(p, "OptionPanel(Clone)/OKButton", 1);

		Tap(p, "StartButton", 2);
		Assert.True(Shows(p, "05AlphabetSA2Button"));
		Assert.False(Shows(p, "05AlphabetSA2Button/yen"));
		// The large-letter set 2 is not owned and stays locked, so restore unlocks only what the
		// store reports.
		Assert.True(Shows(p, "04AlphabetLA2Button/yen"));
	});

	[Fact]
	public void Help_opens_the_web_page() => Fresh.Run(() => {
		Player p = Game.Menu(out StringBuilder log);
		// A short wait is enough because only the log line is checked.
		Tap(p, "HelpButton", 0.1f);
		Assert.Contains("[webview] http://www.studio.example/mojigaki/", log.ToString());
	});

	[Fact]
	public void Back_key_on_the_menu_covers_the_screen_and_quits() => Fresh.Run(() => {
		Player p = Game.Menu(out _);
		// Quit must come between 0.3 s and 0.6 s after the key, with the cover up and no spinner
		// meanwhile.
		p.Key("Escape");
		Assert.True(Cover().Find("Fade").GetComponent<BoxCollider>().enabled);
		Assert.False(Cover().Find("Icon").GetComponent<UISprite>().enabled);	// no spinner
		p.Wait(0.3f);
		Assert.False(Host.QuitRequested);
		p.Wait(0.3f);
		Assert.True(Host.QuitRequested);
	});

	// ---- rules ----

	[Fact]
	public void Locked_mode_ignores_a_tap_and_a_short_hold() => Fresh.Run(() => {
		Player p = Modes(out StringBuilder log);
		// Both a tap and a 2.8 s hold stay under the three-second purchase threshold; neither may
		// open a dialog or the difficulty list, and the mode handler must not run.
		Tap(p, "02AlphabetLA1Button", 2);
		Assert.True(p.Hold("02AlphabetLA1Button", 2.8f));
		p.Wait(2);
		Assert.Null(Message(p));
		Assert.False(Shows(p, "EasyButton"));
		Assert.DoesNotContain("onModeButtonDidPush", log.ToString());
	});

	[Fact]
	public void Unpaid_store_has_nothing_to_sell_or_restore() => Fresh.Run(() => {
		// No product is registered, so the store has nothing to sell; the dialog has only OK, and
		// the mode stays locked after it closes.
		Player p = Modes(out _);
		LongPress(p, "02AlphabetLA1Button");
		Assert.Equal("Google Play cannot be used.", Message(p));
		Assert.False(Shows(p, "CancelButton"));
		Tap(p, "OK", 1);
		Assert.Null(Message(p));
		Assert.True(Shows(p, "02AlphabetLA1Button/yen"));

		Tap(p, "ReturnButton", 3);
		Tap(p, "OptionButton", 1);
		Tap(p, "RestoreButton", 1);
		Assert.Equal("There is nothing to restore.", Message(p));
	});

	[Fact]
	public void Device_without_billing_cannot_buy_or_restore() => Fresh.Run(() => {
		// Billing is off although a product is registered, so buying and restoring both give the
		// same message.
		GoogleIAB.testSetBillingSupported(false);
		GoogleIAB.testAddProduct(Set1, "ABC words 1", "¥120");
		Player p = Modes(out _);
		LongPress(p, "02AlphabetLA1Button");
		Assert.Equal("Google Play cannot be used.", Message(p));
		Tap(p, "OK", 1);
		Tap(p, "ReturnButton", 3);
		Tap(p, "OptionButton", 1);
		Tap(p, "RestoreButton", 1);
		Assert.Equal("Google Play cannot be used.", Message(p));
	});

	[Fact]
	public void Already_owned_answer_unlocks_the_mode_by_its_product_index_and_says_so() => Fresh.Run(() => {
		GoogleIAB.testAddProduct(Set2L, "ABC words 2", "¥120");
		// Purchase response 7 is expected to bring the already-owned answer; the mode still
		// unlocks, with the flag keyed by index 4 and not the product id.
		GoogleIAB.testSetPurchaseResponse(7);
		Player p = Modes(out _);
		LongPress(p, "04AlphabetLA2Button");
		Tap(p, "Yes", 1);
		Assert.Equal("You already own this item.", Message(p));
		Assert.False(Shows(p, "04AlphabetLA2Button/yen"));
		Assert.Equal(1, PlayerPrefs.GetInt("bPurchased_4"));
		Assert.False(PlayerPrefs.HasKey("bPurchased_" + Set2L));
		Tap(p, "OK", 1);
		Assert.Null(Message(p));
	});

	[Fact]
	public void Declined_or_failed_purchase_keeps_the_mode_locked() => Fresh.Run(() => {
		// No purchase response is set here, and Yes is expected to fail with the code and text
		// shown in the message below.
		GoogleIAB.testAddProduct(Set1, "ABC words 1", "¥120");
		Player p = Modes(out _);
		LongPress(p, "02AlphabetLA1Button");
		Tap(p, "No", 1);
		Assert.Null(Message(p));

		LongPress(p, "02AlphabetLA1Button");
		Tap(p, "Yes", 1);
		Assert.Equal("The purchase failed.\npurchase failed:6:Error", Message(p));
		Tap(p, "OK", 1);
		Assert.Null(Message(p));
		Assert.True(Shows(p, "02AlphabetLA1Button/yen"));
		// A failed purchase must not unlock the small set that a successful one would.
		Assert.False(Shows(p, "03AlphabetSA1Button"));
		Assert.False(Config.BoolGet(Config.eProperty.bPurchased, 2));
	});

	[Fact]
	public void Back_key_does_not_quit_while_the_options_are_open() => Fresh.Run(() => {
		Player p = Options(out _);
		// With the panel open, Escape must neither quit nor close it; once OK closes it, Escape on
		// the menu quits, and one second covers the delay seen in the back key test.
		p.Key("Escape");
		p.Wait(1);
		Assert.False(Host.QuitRequested);
		Assert.True(Shows(p, "OptionPanel(Clone)"));
		Tap(p, "OptionPanel(Clone)/OKButton", 1);
		p.Key("Escape");
		p.Wait(1);
		Assert.True(Host.QuitRequested);
	});
}
