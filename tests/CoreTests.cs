/*
 * Checks three parts of the game core, each test body inside Fresh.Run so the game's statics start
 * over: Config defaults and persistence through a temporary prefs file, GameSystem's scene stack
 * through a push and a pop, and GameUtils.FindTransform lookups by plain name and by slash path.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Config, GameSystem's scene stack and GameUtils.FindTransform (issue 2).
public class CoreTests
{
	[Fact]
	public void Config_first_run_defaults_and_values_survive_a_reload() => Fresh.Run(() => {
		string prefs = Path.GetTempFileName();
		Host.PrefsPath = prefs;
		// On a first run, purchase flags 0 and 1 default to true, flag 2 to false, and pen mode
		// and rotation lock are both on.
		Config.InitAtFirst();
		Assert.True(Config.BoolGet(Config.eProperty.bPurchased, 0));
		Assert.True(Config.BoolGet(Config.eProperty.bPurchased, 1));
		Assert.False(Config.BoolGet(Config.eProperty.bPurchased, 2));
		Assert.True(Config.BoolGet(Config.eProperty.bPenMode));
		Assert.True(Config.BoolGet(Config.eProperty.bDisableRotate));

		// A second start keeps what the user changed.
		Config.Set(Config.eProperty.bPenMode, false);
		Config.Set(Config.eProperty.nHanteiLevel, 2);
		Config.Set(Config.eProperty.bModeCleared, "AlphabetL_01_Easy", 1);
		Config.Set(Config.eProperty.bPurchased, "x", true);
		// A second InitAtFirst must keep the values set just above instead of restoring defaults,
		// and Flush then writes them to the prefs file.
		Config.InitAtFirst();
		Config.Flush();

		Host.PrefsPath = prefs;
		Assert.False(Config.BoolGet(Config.eProperty.bPenMode));
		Assert.Equal(2, Config.IntGet(Config.eProperty.nHanteiLevel));
		Assert.Equal(1, Config.IntGet(Config.eProperty.bModeCleared, "AlphabetL_01_Easy"));
		Assert.True(Config.BoolGet(Config.eProperty.bPurchased, "x"));
		Assert.True(Config.BoolGet(Config.eProperty.bPurchased, 0));
		File.Delete(prefs);
	});

	[Fact]
	public void ScenePush_then_ScenePop_returns_to_the_first_scene() => Fresh.Run(() => {
		SystemTests.Scenes();

		bool loaded = false;
		GameSystem.ScenePush(def.Scene.SELECT, () => loaded = true);
		// Three seconds of frames give the scene load time to finish and call back.
		Host.RunSeconds(3);
		Assert.True(loaded);
		Assert.Equal(def.Scene.SELECT, GameSystem.currentSceneNo);
		Assert.NotNull(GameObject.Find("InSelect"));
		Assert.Null(GameObject.Find("InTitle"));

		Assert.True(GameSystem.ScenePop(null));
		Host.RunSeconds(3);
		Assert.Equal(def.Scene.TITLE, GameSystem.currentSceneNo);
		Assert.NotNull(GameObject.Find("InTitle"));
		Assert.Null(GameObject.Find("InSelect"));

		// With only the title scene left on the stack, another pop is refused and returns false.
		Assert.False(GameSystem.ScenePop(null));
	});

	[Fact]
	public void FindTransform_by_name_and_by_path() => Fresh.Run(() => {
		var root = new GameObject("Root");
		var a = new GameObject("A"); a.transform.parent = root.transform;
		var b = new GameObject("B"); b.transform.parent = root.transform;
		var leafA = new GameObject("Leaf"); leafA.transform.parent = a.transform;
		var leafB = new GameObject("Leaf"); leafB.transform.parent = b.transform;

		// Both leaves are named Leaf: a bare name finds the one under A, while a path that starts
		// at the root's name picks the one under B.
		Assert.Same(leafA.transform, GameUtils.FindTransform("Leaf", root.transform));
		Assert.Same(leafB.transform, GameUtils.FindTransform("/Root/B/Leaf", root.transform));
		Assert.Null(GameUtils.FindTransform("Missing", root.transform));
	});
}
