using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game;

// The play scene (SCOPE jobs 11-17) through the player, and the rules those jobs rest on.
public class PlayTests
{
	// Letters as strokes in a unit box: points "x,y" in hundredths (origin bottom left), strokes split by '|'.
	const string A = "15,10 50,90 85,10|30,42 70,42";
	const string B = "25,10 25,90|25,90 60,88 73,78 73,62 60,52 25,50|25,50 61,48 78,38 78,22 61,12 25,10";
	const string C = "72,81 55,90 35,86 20,71 15,50 20,29 35,14 55,10 72,19";
	const string D = "25,10 25,90|25,90 50,86 65,75 74,59 74,41 65,25 50,14 25,10";
	const string E = "75,90 25,90 25,10 75,10|25,50 65,50";
	const string P = "25,10 25,90|25,90 56,88 73,78 73,62 56,52 25,50";
	const string L = "25,90 25,10 75,10";
	const string X = "20,10 80,90|20,90 80,10";

	// ---- helpers ----

	// The options panel from the menu: the given player commands, then OK.
	static void Options(Player p, params string[] commands)
	{
		Go(p, "OptionButton");
		foreach (string c in commands) p.Run(c);
		Go(p, "OKButton");
	}

	// Title -> (options) -> drill A-E at that difficulty, once writing has started.
	static Player Drill(out StringBuilder log, string difficulty, params string[] options)
	{
		Player p = Menu(out log);
		if (options.Length > 0) Options(p, options);
		ToDrill(p, difficulty);
		return p;
	}

	// Home, Yes, then the Return buttons back to the title's menu.
	static void HomeToMenu(Player p)
	{
		Go(p, "HomeButton", "OKButton");
		p.Wait(4);
		Go(p, "ReturnButton", "ReturnButton", "ReturnButton");
	}

	// The input frames on the screen, read from `show`: rectangle and whether it is shown.
	static List<(Rect box, bool shown)> Frames(Player p)
	{
		var list = new List<(Rect, bool)>();
		foreach (Match m in Regex.Matches(p.Show(), @"StringPanel/\d+\(Clone\)[^\n]*?( hidden)? \[(-?\d+),(-?\d+) (\d+)x(\d+)\]"))
			list.Add((new Rect(N(m, 2), N(m, 3), N(m, 4), N(m, 5)), !m.Groups[1].Success));
		return list;
	}
	static float N(Match m, int g) { return float.Parse(m.Groups[g].Value); }

	// The frame waiting for a letter (-1: none).
	static int Focused(Player p) { return Frames(p).FindIndex(f => f.shown); }

	// Writes a shape inside a screen rectangle; on a turned screen the person's "up" is the screen's down.
	static void Write(Player p, Rect r, string shape, bool turned = false)
	{
		foreach (string stroke in shape.Split('|'))
		{
			var pts = new List<Vector2>();
			foreach (string xy in stroke.Split(' '))
			{
				string[] v = xy.Split(',');
				float u = int.Parse(v[0]) / 100f, w = int.Parse(v[1]) / 100f;
				if (turned) { u = 1 - u; w = 1 - w; }
				pts.Add(new Vector2(r.x + u * r.width, r.y + w * r.height));
			}
			Player.Stroke(pts.ToArray());
		}
	}

	// Pen mode: writes in the waiting frame, lets it be recognized; true when the frame took it.
	static bool Takes(Player p, string shape)
	{
		int f = Focused(p);
		Write(p, Frames(p)[f].box, shape);
		p.Wait(2);
		return Focused(p) != f;
	}

	// The movie of the question: its file, and its root's scale on the screen.
	static LWFSampleObject Movie(Player p) { return p.Find("LWFSampleObject").GetComponent<LWFSampleObject>(); }
	static float MovieScale(Player p) { return Movie(p).rootObject.transform.localScale.x; }

	static string Saved() { return File.ReadAllText(Host.PrefsPath); }

	// Writes the whole Easy drill A-E: each letter, its success and the next question; returns 2 s after E.
	static void WriteDrill(Player p)
	{
		string[] letters = { A, B, C, D, E };
		for (int i = 0; i < letters.Length; i++)
		{
			Assert.True(Takes(p, letters[i]));
			if (i < letters.Length - 1) p.Wait(8);
		}
	}

	// ---- jobs ----

	[Fact]
	public void Job11_question_shows_movie_copybook_and_the_target_frame_then_writing_starts() => Fresh.Run(() => {
		Player p = Menu(out StringBuilder log);
		Go(p, "StartButton", "00AlphabetLButton", "EasyButton", "A-E");
		p.Wait(1);
		// A's word APPLE: its movie loaded and playing large; the copybook glyphs, A's half shown.
		Assert.Equal("play", Application.loadedLevelName);
		Assert.Equal("lwf/apple", Movie(p).lwfName);
		Assert.NotNull(Movie(p).lwf);
		float large = MovieScale(p);
		string screen = p.Show();
		Assert.Matches(@"StringPanel/0 texture alpha=0\.5 ", screen);
		for (int i = 1; i < 5; i++) Assert.Matches(@"StringPanel/" + i + @" texture alpha=1 ", screen);
		// Easy: one input frame, on the target letter; no writing UI during the movie.
		Assert.Single(Frames(p));
		Assert.Contains("UI Root/UIPanel panel-alpha=0", screen);
		Assert.Null(p.Find("RotButton"));
		Assert.True(p.Tap("HomeButton"));
		Assert.Null(p.Find("DialogYesNo(Clone)"));

		// The appeal ends: the movie shrinks and writing starts in the frame.
		p.Wait(2);
		Assert.True(MovieScale(p) < large * 0.8f);
		Assert.Contains("UI Root/UIPanel panel-alpha=1", p.Show());
		Assert.Equal(0, Focused(p));
		Assert.Matches(@"\[sound\] letter_a\n(.*\n)*\[sound\] word_apple\n", log.ToString());	// the voices

		// A finger held on the small movie for a second bounces it once, from the touch: it is at
		// rest soon after the lift.
		p.Wait(1);
		float small = MovieScale(p);
		var on = new Vector2(512, 550);
		Host.SetInput(new[] { new Touch(0, on, TouchPhase.Began) }, on, true);
		for (int i = 0; i < 30; i++) { Host.Frame(); Host.SetInput(new[] { new Touch(0, on, TouchPhase.Stationary) }, on, true); }
		Host.SetInput(new[] { new Touch(0, on, TouchPhase.Ended) }, on, false);
		p.Wait(0.3f);
		Assert.Equal(small, MovieScale(p), 3);
	});

	[Fact]
	public void Job12_pen_mode_takes_each_letter_in_its_frame_then_the_word_succeeds() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "NormalButton");
		// Normal: a frame on every letter of APPLE, the first one waiting.
		Assert.Equal(5, Frames(p).Count);
		Assert.Equal(0, Focused(p));
		int heard = log.Length;
		Assert.True(Takes(p, A));
		Assert.Equal(1, Focused(p));
		Assert.Contains("[sound] letter_a\n", log.ToString(heard, log.Length - heard));	// says the letter
		// A wrong letter leaves the frame waiting (Clear takes its ink away).
		Assert.False(Takes(p, X));
		Assert.True(p.Tap("ClearButton"));
		// An X whose last stroke is lifted over a button still ends and is judged; so is a blank answer.
		heard = log.Length;
		Rect f1 = Frames(p)[1].box;
		Write(p, f1, "20,10 80,90");
		Player.Stroke(new Vector2(f1.x + f1.width * 0.2f, f1.y + f1.height * 0.9f), new Vector2(f1.x + f1.width * 0.8f, f1.y + f1.height * 0.1f), new Vector2(80, 80));
		p.Wait(2);
		Assert.Contains("TargetChar = P", log.ToString(heard, log.Length - heard));
		GameObject.Find("HandReconManager").SendMessage("onRecognize", "{\"STRING\":\" \",\"CANDIDATES\":[{\"chars\":[32],\"scores\":[0]}]}");
		Assert.DoesNotContain("Exception", log.ToString(heard, log.Length - heard));
		Assert.Equal(1, Focused(p));
		Assert.True(p.Tap("ClearButton"));
		Assert.True(Takes(p, P));
		Assert.True(Takes(p, P));
		Assert.True(Takes(p, L));
		float small = MovieScale(p);
		Assert.True(Takes(p, E));
		Assert.Equal(-1, Focused(p));
		// Copybook modes give no hint.
		Assert.Null(p.Find("HintButton"));

		// Success: the movie grows, then fades out; then the next question (B: BED).
		p.Wait(2.2f);
		Assert.True(MovieScale(p) > small * 1.3f);
		Assert.True(Movie(p).lwf.rootMovie.alpha > 0.9f);
		p.Wait(1);
		Assert.True(Movie(p).lwf.rootMovie.alpha < 0.5f);
		Assert.Equal("lwf/apple", Movie(p).lwfName);
		p.Wait(5);
		Assert.Equal("lwf/bed", Movie(p).lwfName);
		Assert.Equal(3, Frames(p).Count);
		Assert.Equal(0, Focused(p));
	});

	[Fact]
	public void Job13_pen_mode_off_judges_the_whole_word_on_the_score_button() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "NormalButton", "tap PenModeCheckbox");
		var frames = Frames(p);
		Assert.Equal(5, frames.Count);
		string[] wrong = { A, P, P, L, X };
		for (int i = 0; i < 5; i++) Write(p, frames[i].box, wrong[i]);
		p.Wait(1);
		// Nothing is judged before the score button.
		Assert.DoesNotContain("Result =", log.ToString());

		// A miss: the teacher's NG, then back to writing the same word.
		int heard = log.Length;
		Assert.True(p.Tap("SaitenButton"));
		p.Wait(0.5f);
		Assert.NotNull(p.Find("SenseiNG(Clone)"));
		Assert.Contains("[sound] SE003_take02_01\n[sound] eg030\n", log.ToString(heard, log.Length - heard));	// its sounds
		Assert.Null(p.Find("SaitenButton"));
		p.Wait(3);
		Assert.Null(p.Find("SenseiNG(Clone)"));
		Assert.NotNull(p.Find("SaitenButton"));
		Assert.Equal("lwf/apple", Movie(p).lwfName);

		// The right word: success, then the next question.
		string[] right = { A, P, P, L, E };
		for (int i = 0; i < 5; i++) Write(p, frames[i].box, right[i]);
		Assert.True(p.Tap("SaitenButton"));
		p.Wait(0.5f);
		Assert.Null(p.Find("SenseiNG(Clone)"));
		p.Wait(10);
		Assert.Equal("lwf/bed", Movie(p).lwfName);
	});

	[Fact]
	public void Job14_end_of_drill_approves_saves_progress_asks_review_and_shows_the_crown() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "EasyButton");
		WriteDrill(p);
		// After the last success: the teacher's approval and the progress saved, then the review alert.
		p.Wait(4);
		Assert.Contains("SenseiComp(Clone)/Sensei sprite=mj_sensei_ok alpha=1 [", p.Show());
		Assert.Contains("bModeCleared_AlphabetL_01_Easy\ti\t2", Saved());
		Assert.False(EtceteraAndroid.alertShowing);
		p.Wait(3);
		Assert.Contains("device alert: Please review", p.Show());
		Assert.Contains("bUserReviewed\ti\t1", Saved());
		p.Alert("Review");
		Assert.Contains("OpenURL: market://details?id=", log.ToString());

		// Back at the title's drill list with the new crown.
		p.Wait(5);
		Assert.Equal("title", Application.loadedLevelName);
		Assert.Matches(@"DrillButton\(Clone\)/Icon sprite=mj_crown_03 [^\n]*\n[^\n]*label=""A-E""", p.Show());
	});

	[Fact]
	public void Job15_hint_in_hard_shows_after_ten_seconds_and_shows_the_copybook_for_three() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "HardButton");
		// Hard: no copybook. The question came 2.5 s after the tap (now 5 s): the hint is due 10 s after it.
		Assert.Matches(@"StringPanel/0 texture alpha=0 ", p.Show());
		p.Wait(7);
		Assert.Null(p.Find("HintButton"));
		p.Wait(1);
		Assert.NotNull(p.Find("HintButton"));

		Assert.True(p.Tap("HintButton"));
		Assert.Null(p.Find("HintButton"));
		string screen = p.Show();
		for (int i = 0; i < 5; i++) Assert.Matches(@"StringPanel/" + i + @" texture alpha=0\.5 ", screen);
		p.Wait(2.5f);
		Assert.Matches(@"StringPanel/0 texture alpha=0\.5 ", p.Show());
		p.Wait(1);
		Assert.Matches(@"StringPanel/0 texture alpha=0 ", p.Show());
	});

	[Fact]
	public void Job16_clear_erases_the_ink_and_home_asks_before_leaving() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "EasyButton");
		Go(p, "HomeButton");
		Assert.Contains("TitleLabel label=\"Confirm\"", p.Show());
		Go(p, "CancelButton");
		Assert.Null(p.Find("DialogYesNo(Clone)"));

		// A stray stroke, cleared before it is judged, then the letter alone.
		Write(p, Frames(p)[0].box, "5,10 5,90");
		Assert.True(p.Tap("ClearButton"));
		Assert.True(Takes(p, A));

		p.Wait(8);
		Assert.Equal("play", Application.loadedLevelName);
		Go(p, "HomeButton", "OKButton");
		p.Wait(3);
		Assert.Equal("title", Application.loadedLevelName);
		Assert.NotNull(p.Find("SelectDrillPanel/ReturnButton"));
	});

	[Fact]
	public void Job17_ink_that_cannot_be_recognized_goes_back_to_writing() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "NormalButton", "tap PenModeCheckbox");
		// The score button with no ink: the recognizer has nothing to read.
		Assert.True(p.Tap("SaitenButton"));
		p.Wait(1);
		Assert.Contains("onTegakiManagerRecognizError", log.ToString());
		Assert.Null(p.Find("SenseiNG(Clone)"));
		Assert.NotNull(p.Find("SaitenButton"));
		// Writing goes on: the word is judged.
		var frames = Frames(p);
		string[] word = { A, P, P, L, E };
		for (int i = 0; i < 5; i++) Write(p, frames[i].box, word[i]);
		Assert.True(p.Tap("SaitenButton"));
		p.Wait(10);
		Assert.Equal("lwf/bed", Movie(p).lwfName);
	});

	// ---- rules ----

	[Fact]
	public void Judge_level_0_1_2_lets_the_top_5_3_1_candidates_match() => Fresh.Run(() => {
		// Inks read as another letter, with the target among the candidates at place: 2nd, 3rd, 4th, 5th (A), 6th (B).
		const string A2 = "5,30 50,70 95,30|25,45 75,45", A3 = "15,10 35,90 65,90 85,10|25,45 75,45";
		const string A4 = "35,10 50,90 65,10|40,42 60,42", A5 = "25,10 25,90|25,40 50,55 75,40 75,10";
		const string B6 = "25,10 25,90 60,90 75,75 60,50 25,50|50,50 80,10";
		// Level 0 (the default): 5 candidates.
		Player p = Drill(out StringBuilder log, "EasyButton");
		Assert.True(Takes(p, A5));
		p.Wait(10);
		Assert.False(Takes(p, B6));
		// Level 1: 3 candidates.
		HomeToMenu(p);
		Options(p, "slide HanteiLevelSlider 0.5");
		ToDrill(p, "EasyButton");
		Assert.False(Takes(p, A4));
		Assert.True(p.Tap("ClearButton"));
		Assert.True(Takes(p, A3));
		// Level 2: only the best.
		p.Wait(10);
		HomeToMenu(p);
		Options(p, "slide HanteiLevelSlider 1");
		ToDrill(p, "EasyButton");
		Assert.False(Takes(p, A2));
	});

	[Fact]
	public void Easy_frame_on_a_letter_inside_its_word_enlarges_and_restores_that_glyph() => Fresh.Run(() => {
		// The game's data with A's word made CAT, so A's frame is on the second glyph.
		string root = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateSymbolicLink(Path.Combine(root, "StreamingAssets"), Path.Combine(Root, "StreamingAssets"));
		Directory.CreateDirectory(Path.Combine(root, "Resources", "Texts"));
		Directory.CreateSymbolicLink(Path.Combine(root, "Resources", "Sounds"), Path.Combine(Root, "Resources", "Sounds"));
		foreach (string f in Directory.GetFiles(Path.Combine(Root, "Resources", "Texts")))
			File.WriteAllText(Path.Combine(root, "Resources", "Texts", Path.GetFileName(f)), File.ReadAllText(f).Replace("[\"apple\"]", "[\"cat\"]"));
		Capture();
		Host.ProjectRoot = root;
		Player p = new Player(1024, 768, Path.GetTempFileName());
		p.Wait(4);
		ToDrill(p, "EasyButton");
		float Glyph(int i) { return p.Find("StringPanel/" + i).transform.localScale.x; }
		float size = Glyph(0);
		Assert.Equal(size * 1.5f, Glyph(1), 3);
		Assert.True(Takes(p, A));
		for (int i = 0; i < 3; i++) Assert.Equal(size, Glyph(i), 3);
	});

	[Fact]
	public void Look_alike_small_p_counts_for_capital_P() => Fresh.Run(() => {
		// The strictest level, so only the best candidate (p) is compared, through SameCharTbl.
		Player p = Drill(out StringBuilder log, "NormalButton", "slide HanteiLevelSlider 1");
		Assert.True(Takes(p, A));
		Assert.True(Takes(p, "30,5 30,65|30,60 45,65 60,60 65,45 60,30 45,25 30,30"));
		Assert.Contains("TargetChar = P / p, HanteiLevel=1", log.ToString());
		Assert.Equal(2, Focused(p));
	});

	[Fact]
	public void Progress_is_1_after_a_first_success_then_raised_at_the_end_to_at_most_2() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "EasyButton");
		Assert.True(Takes(p, A));
		Assert.Contains("bModeCleared_AlphabetL_01_Easy\ti\t1", Saved());
		p.Wait(10);
		Go(p, "HomeButton", "OKButton");
		p.Wait(4);
		Assert.Contains("Icon sprite=mj_crown_02", p.Show());

		// The whole drill: raised to 2; the review alert's other answer opens nothing.
		Go(p, "A-E");
		p.Wait(3);
		WriteDrill(p);
		p.Wait(7);
		Assert.Contains("bModeCleared_AlphabetL_01_Easy\ti\t2", Saved());
		p.Alert("Later");
		p.Wait(5);
		Assert.DoesNotContain("OpenURL", log.ToString());

		// Again: it stays 2, and the review is not asked twice.
		Go(p, "A-E");
		p.Wait(3);
		WriteDrill(p);
		p.Wait(7);
		Assert.False(EtceteraAndroid.alertShowing);
		Assert.Contains("bModeCleared_AlphabetL_01_Easy\ti\t2", Saved());
		p.Wait(5);
		Assert.Contains("Icon sprite=mj_crown_03", p.Show());
	});

	[Fact]
	public void Rotate_turns_the_screen_and_restarts_the_question() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "NormalButton", "tap RotateCheckbox");
		Assert.Contains("HomeButton sprite=mj_bt_home_3 alpha=1 [20,628 120x120]", p.Show());
		Assert.True(Takes(p, A));
		Assert.Equal(1, Focused(p));

		Assert.True(p.Tap("RotButton"));
		p.Wait(0.5f);
		// Turned half round: Home now bottom right, the first frame on the right and waiting again.
		Assert.Contains("HomeButton sprite=mj_bt_home_3 alpha=1 [884,20 120x120]", p.Show());
		Assert.Equal(0, Focused(p));
		Rect first = Frames(p)[0].box;
		Assert.True(first.x > 512);
		// The letter written the person's way up on the turned screen is taken.
		Write(p, first, A, turned: true);
		p.Wait(2);
		Assert.Equal(1, Focused(p));
	});

	[Fact]
	public void Hint_hides_on_a_stroke_and_waits_again() => Fresh.Run(() => {
		Player p = Drill(out StringBuilder log, "HardButton");
		// A stroke (no letter) 2.5 s before the hint was due: it waits again, 5 s from the stroke's end.
		p.Wait(5);
		Write(p, Frames(p)[0].box, "20,50 80,55");
		p.Wait(3);
		Assert.Null(p.Find("HintButton"));
		p.Wait(2.5f);
		Assert.NotNull(p.Find("HintButton"));
		// A stroke while it shows hides it.
		Write(p, Frames(p)[0].box, "20,30 80,35");
		Assert.Null(p.Find("HintButton"));
	});
}
