using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Vectrosity;
using Xunit;

// Our scripts on the plugins (issue 4): LWFSampleObject, DrawVectorLine, And_IABEventListener.
public class PluginTests
{
	[Fact]
	public void LWFSampleObject_loads_and_ends_its_appeal_once_when_played() => Fresh.Run(() => {
		Game.Capture();
		int loaded = 0, ended = 0;
		LWFSampleObject lwf = LWFSampleObject.Create("apple", new Vector3(512, -300, 0), new Vector3(2, 2, 1));
		lwf.onLoaded = sender => loaded++;
		lwf.onAppealEnd = sender => ended++;
		Host.RunSeconds(3);
		Assert.Equal(1, loaded);
		// The movie sits centred on its root: shifted by half its 720x480 stage.
		Assert.Equal(new Vector3(512, -300, 0), lwf.rootObject.transform.localPosition);
		Assert.Equal(new Vector3(-360, 240, 0), lwf.transform.localPosition);
		// Create leaves it paused: no appeal end without auto update.
		Assert.Equal(0, ended);

		lwf.PlayFromTop();
		Host.RunSeconds(3);
		Assert.Equal(1, ended);
		// The loop part repeats without ending the appeal again.
		lwf.PlayLoopPart();
		Host.RunSeconds(5);
		Assert.Equal(1, ended);
	});

	[Fact]
	public void LWFSampleObject_with_a_missing_movie_never_calls_back() => Fresh.Run(() => {
		Game.Capture();
		int called = 0;
		LWFSampleObject lwf = LWFSampleObject.Create("no_such_movie", Vector3.zero, Vector3.one);
		lwf.onLoaded = sender => called++;
		lwf.onAppealEnd = sender => called++;
		lwf.SetAutoUpdate(true);
		Host.RunSeconds(4);
		Assert.Equal(0, called);
		Assert.Null(lwf.lwf);
	});

	[Fact]
	public void DrawVectorLine_keeps_each_finished_stroke_in_its_group_and_scales_a_group() => Fresh.Run(() => {
		Game.Capture();
		var d = new GameObject("DrawPath").AddComponent<DrawVectorLine>();
		d.lineMaterial = Kit.Mat();
		Host.Frame();
		d.drawEnable = true;

		// Group 0: a straight stroke and a tap.
		d.Group_Create();
		Draw(d, new Vector2(100, 100), new Vector2(110, 100), new Vector2(120, 100), new Vector2(130, 100));
		Draw(d, new Vector2(200, 200));
		d.AppendCurrentGroup();
		// Group 1: a stroke with a sharp corner is split there; input while disabled is dropped.
		d.Group_Create();
		Draw(d, new Vector2(300, 100), new Vector2(300, 110), new Vector2(300, 120), new Vector2(310, 120), new Vector2(320, 120));
		d.drawEnable = false;
		Draw(d, new Vector2(400, 100), new Vector2(400, 150));
		d.AppendCurrentGroup();

		List<List<VectorLine>> groups = Groups(d);
		Assert.Equal(2, groups.Count);
		Assert.Equal(2, groups[0].Count);
		Assert.Equal(new[] { new Vector2(100, 100), new Vector2(110, 100), new Vector2(120, 100), new Vector2(130, 100) }, groups[0][0].points2);
		// A tap gets a second point one pixel off, so that it shows.
		Assert.Equal(new[] { new Vector2(200, 200), new Vector2(201, 201) }, groups[0][1].points2);
		Assert.Equal(2, groups[1].Count);
		Assert.Equal(new[] { new Vector2(300, 100), new Vector2(300, 110), new Vector2(300, 120) }, groups[1][0].points2);
		// The new line starts at the corner; the point that turned only sets the direction.
		Assert.Equal(new[] { new Vector2(300, 120), new Vector2(320, 120) }, groups[1][1].points2);

		// Scale moves group 0's points about the centre, and only group 0's.
		d.Scale(0, new Vector2(100, 100), 2);
		Assert.Equal(new[] { new Vector2(100, 100), new Vector2(120, 100), new Vector2(140, 100), new Vector2(160, 100) }, groups[0][0].points2);
		Assert.Equal(new[] { new Vector2(300, 300), new Vector2(302, 302) }, groups[0][1].points2);
		Assert.Equal(new Vector2(300, 100), groups[1][0].points2[0]);

		d.RemoveAll();
		Assert.Empty(Groups(d));
	});

	[Fact]
	public void And_IABEventListener_sets_its_flags_on_either_billing_answer()
	{
		Fresh.Run(() => {
			Game.Capture();
			new GameObject("And_IABEventListener").AddComponent<And_IABEventListener>();
			GoogleIAB.init("");
			Assert.False(And_IABEventListener.isInitialized);
			Host.Frame();
			Assert.True(And_IABEventListener.isInitialized);
			Assert.True(And_IABEventListener.isBillingSupport);
		});
		Fresh.Run(() => {
			Game.Capture();
			new GameObject("And_IABEventListener").AddComponent<And_IABEventListener>();
			GoogleIAB.testSetBillingSupported(false);
			GoogleIAB.init("");
			Host.Frame();
			Assert.True(And_IABEventListener.isInitialized);
			Assert.False(And_IABEventListener.isBillingSupport);
		});
	}

	// One stroke as ScenePlay feeds it: 1 down, 0 moves, -1 up, a frame each.
	static void Draw(DrawVectorLine d, params Vector2[] points)
	{
		for (int i = 0; i < points.Length; i++)
		{
			d.UpdateManualy(i == 0 ? 1 : 0, points[i]);
			Host.Frame();
		}
		d.UpdateManualy(-1, points[points.Length - 1]);
		Host.Frame();
	}

	static List<List<VectorLine>> Groups(DrawVectorLine d)
	{
		return (List<List<VectorLine>>)typeof(DrawVectorLine).GetField("lineGroupList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d);
	}
}
