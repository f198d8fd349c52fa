using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

// HandReconManager and the handwriting plugin behind it (issue 5), driven as TegakiManager2 drives
// them: touch points in screen pixels (y downward), then recognizeStart with a receiver.
public class HandTests
{
	// The receiver that recognizeStart reports to, as TegakiManager2 is.
	public class Reader : MonoBehaviour
	{
		public static string answer;
		void OnRecognized(string result) { answer = result; }
	}

	[Fact]
	public void Letters_written_by_hand_are_read_back() => Fresh.Run(() => {
		HandReconManager m = Manager();
		// A: two legs and the bar.
		Ink(m, 100, 300, 150, 100);
		Ink(m, 150, 100, 200, 300);
		Ink(m, 122, 220, 178, 220);
		Assert.Equal("A", Read(m));

		// L in one stroke: down, then right.
		m.clear();
		Ink(m, 300, 100, 300, 300, 420, 300);
		Assert.Equal("L", Read(m));

		// A small o in the lower part of its writing box, as the play scene gives boxes.
		m.clear();
		m.addBoundingBox(100, 100, 160, 160);
		Ink(m, Ellipse(180, 200, 26, 30));
		Assert.Equal("o", Read(m));
	});

	[Fact]
	public void A_word_written_side_by_side_without_boxes_reads_as_the_word() => Fresh.Run(() => {
		HandReconManager m = Manager();
		// C: an arc from the upper right round the left; A: legs and bar; T: bar and stem; 40 px apart.
		Ink(m, Arc(150, 200, 70, 100, 45, 315));
		Ink(m, 260, 300, 310, 100);
		Ink(m, 310, 100, 360, 300);
		Ink(m, 282, 220, 338, 220);
		Ink(m, 400, 100, 500, 100);
		Ink(m, 450, 100, 450, 300);
		Assert.Equal("CAT", Read(m));
	});

	[Fact]
	public void Without_ink_or_without_the_alphabet_no_letter_comes_back() => Fresh.Run(() => {
		HandReconManager m = Manager();
		// No ink: the error answer, which the receiver gets as "".
		Assert.Equal("", Read(m));

		// Numbers only: the same A reads as no letter at all.
		m.setCategoryFilter(false, false, false, false, false, true, false, false, false);
		Ink(m, 100, 300, 150, 100);
		Ink(m, 150, 100, 200, 300);
		Ink(m, 122, 220, 178, 220);
		string read = Read(m);
		Assert.NotEmpty(read);
		Assert.DoesNotContain(read, char.IsLetter);
	});

	[Fact]
	public void A_second_CreateManager_before_the_plugin_is_ready_calls_each_back_once() => Fresh.Run(() => {
		Game.Capture();
		Prefabs.Register();
		var called = new List<string>();
		HandReconManager m = HandReconManager.CreateManager(() => called.Add("first " + Time.frameCount));
		Assert.Same(m, HandReconManager.CreateManager(() => called.Add("second " + Time.frameCount)));
		for (int i = 0; i < 30; i++) Host.Frame();
		// Both once, in the frame after the plugin said it is ready.
		Assert.Equal(2, called.Count);
		called.Sort();
		Assert.StartsWith("first ", called[0]);
		Assert.Equal(called[0].Substring(6), called[1].Substring(7));
	});

	// The manager from its prefab, once the plugin has said it is ready.
	static HandReconManager Manager()
	{
		Game.Capture();
		Prefabs.Register();
		bool ready = false;
		HandReconManager m = HandReconManager.CreateManager(() => ready = true);
		for (int i = 0; i < 30 && !ready; i++) Host.Frame();
		Assert.True(ready);
		return m;
	}

	// One stroke through the given corners (x, y pairs), with a touch point every 5 pixels.
	static void Ink(HandReconManager m, params float[] xy)
	{
		m.touchStart(xy[0], xy[1]);
		for (int i = 2; i < xy.Length; i += 2)
		{
			float dx = xy[i] - xy[i - 2], dy = xy[i + 1] - xy[i - 1];
			int n = Math.Max(1, (int)(Math.Sqrt(dx * dx + dy * dy) / 5));
			for (int k = 1; k <= n; k++) m.touchMove(xy[i - 2] + dx * k / n, xy[i - 1] + dy * k / n);
		}
		m.touchEnd();
	}

	// Corners along an elliptic arc, every 10 degrees (angles counter-clockwise on the screen).
	static float[] Arc(float cx, float cy, float rx, float ry, float from, float to)
	{
		var xy = new List<float>();
		int n = (int)Math.Abs((to - from) / 10);
		for (int k = 0; k <= n; k++)
		{
			double a = (from + (to - from) * k / n) * Math.PI / 180;
			xy.Add(cx + rx * (float)Math.Cos(a));
			xy.Add(cy - ry * (float)Math.Sin(a));
		}
		return xy.ToArray();
	}

	static float[] Ellipse(float cx, float cy, float rx, float ry) { return Arc(cx, cy, rx, ry, 90, 450); }

	// The string the receiver got: the recognized letters, or "" for the error answer.
	static string Read(HandReconManager m)
	{
		Reader.answer = null;
		var go = new GameObject("Reader", typeof(Reader));
		m.recognizeStart(true, go, "OnRecognized");
		for (int i = 0; i < 10 && Reader.answer == null; i++) Host.Frame();
		Assert.NotNull(Reader.answer);
		return Reader.answer == "" ? "" : (string)JsonMapper.ToObject(Reader.answer)["STRING"];
	}
}
