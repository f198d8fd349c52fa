using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

// GameSystem's scene loads (job 22), TADebug and the GameUtils helpers (job 24).
public class SystemTests
{
	// Three scenes, each marked by one object; the title loaded and GameSystem made.
	internal static void Scenes()
	{
		Game.Capture();
		Prefabs.Register();
		Host.RegisterScene("title", () => new GameObject("InTitle"));
		Host.RegisterScene("select", () => new GameObject("InSelect"));
		Host.RegisterScene("play", () => new GameObject("InPlay"));
		Host.LoadScene("title");
		GameSystem.Create(def.Scene.TITLE);
		Host.Frame();
	}

	[Fact]
	public void SceneLoad_under_the_cover_and_SceneMove_back_down_the_stack() => Fresh.Run(() => {
		Scenes();
		int done = 0;
		Loading.ActiveHalf();   // the cover is taken twice before its first frame
		GameSystem.SceneLoad(def.Scene.PLAY, () => done++);
		Host.RunSeconds(0.5f);
		// The cover shows first; the old scene stays until it has faded in.
		UISprite icon = GameObject.Find("Icon").GetComponent<UISprite>();
		Assert.True(icon.enabled);
		Assert.NotNull(GameObject.Find("InTitle"));
		Host.RunSeconds(3);
		Assert.Equal(1, done);
		Assert.Equal(def.Scene.PLAY, GameSystem.currentSceneNo);
		Assert.NotNull(GameObject.Find("InPlay"));
		Assert.Null(GameObject.Find("InTitle"));
		Assert.NotNull(GameObject.Find("GameSystem"));
		Assert.False(icon.enabled);

		// play, select, title, then select: SceneMove to select pops the stack down past select.
		foreach (def.Scene scene in new[] { def.Scene.SELECT, def.Scene.TITLE, def.Scene.SELECT })
		{
			GameSystem.ScenePush(scene, null);
			Host.RunSeconds(3);
		}
		GameSystem.SceneMove(def.Scene.SELECT, () => done++);
		Host.RunSeconds(3);
		Assert.Equal(2, done);
		Assert.Equal(def.Scene.SELECT, GameSystem.currentSceneNo);
		Assert.NotNull(GameObject.Find("InSelect"));
		// A scene that is not on the stack is loaded and leaves the stack as it is.
		GameSystem.SceneMove(def.Scene.TITLE, null);
		Host.RunSeconds(3);
		Assert.NotNull(GameObject.Find("InTitle"));
		// Only play is left to go back to.
		Assert.True(GameSystem.ScenePop(null));
		Host.RunSeconds(3);
		Assert.Equal(def.Scene.PLAY, GameSystem.currentSceneNo);
		Assert.False(GameSystem.ScenePop(null));
	});

	[Fact]
	public void Additive_loads_queue_up_and_report_how_many_remain() => Fresh.Run(() => {
		Scenes();
		var remain = new List<string>();
		GameSystem.SceneLoadAdditive(def.Scene.SELECT, n => remain.Add("select " + n));
		GameSystem.SceneLoadAdditive(def.Scene.PLAY, n => remain.Add("play " + n));
		Assert.Null(GameObject.Find("InSelect"));
		Host.RunSeconds(2);
		Assert.Equal(new[] { "select 1", "play 0" }, remain);
		Assert.NotNull(GameObject.Find("InTitle"));
		Assert.NotNull(GameObject.Find("InSelect"));
		Assert.NotNull(GameObject.Find("InPlay"));
		Assert.Equal(def.Scene.TITLE, GameSystem.currentSceneNo);
	});

	[Fact]
	public void TADebug_logs_once_started_and_errors_always() => Fresh.Run(() => {
		StringBuilder log = Game.Capture();
		TADebug.LogError("T", "early error");
		TADebug.Log("T", "early line");
		TADebug.Create();
		TADebug.Create();
		Host.Frame();
		TADebug.Log("T", "later line");
		TADebug.LogError("T", "later error");
		string text = log.ToString();
		Assert.Contains("Error: early error", text);
		Assert.DoesNotContain("early line", text);
		Assert.Contains("later line", text);
		Assert.Contains("Error: later error", text);
		Assert.Single(Player.ActiveObjects(), g => g.name == "TADebug");
		// It stays through a scene change.
		Host.RegisterScene("next", () => {});
		Host.LoadScene("next");
		Assert.NotNull(GameObject.Find("TADebug"));
	});

	[Fact]
	public void GameUtils_hierarchy_helpers() => Fresh.Run(() => {
		Game.Capture();
		var root = new GameObject("Root");
		var b = new GameObject("B");
		b.transform.localPosition = new Vector3(3, 4, 5);
		b.transform.localScale = new Vector3(2, 2, 2);
		var a = new GameObject("A");
		GameUtils.AttachChild(root, b);
		GameUtils.AttachChild(root, a);
		GameUtils.AttachChild(a, new GameObject("Leaf"));
		Assert.Same(root.transform, b.transform.parent);
		Assert.Equal(Vector3.zero, b.transform.localPosition);
		Assert.Equal(Vector3.one, b.transform.localScale);

		// Sorted by name; a bone table holds the whole tree by name.
		a.tag = b.tag = "Item";
		Assert.Equal(new[] { "A", "B" }, Array.ConvertAll(GameUtils.FindGameObjectAndSortWithTag("Item"), g => g.name));
		Hashtable bones = GameUtils.CreateBoneHashtable(root);
		Assert.Equal(4, bones.Count);
		Assert.Same(a.transform.GetChild(0), bones["Leaf"]);

		// A layer by name for the whole tree.
		Host.RegisterLayer("BG");
		GameUtils.LayerSet(root, "BG");
		Assert.NotEqual(0, LayerMask.NameToLayer("BG"));
		Assert.Equal(LayerMask.NameToLayer("BG"), a.transform.GetChild(0).gameObject.layer);

		// The children leave at once and are gone after the frame.
		GameUtils.RemoveChildAll(root);
		Assert.Equal(0, root.transform.childCount);
		Host.Frame();
		Assert.True(a == null && b == null);
		Assert.NotNull(GameObject.Find("Root"));
	});

	[Fact]
	public void GameUtils_value_helpers() => Fresh.Run(() => {
		Game.Capture();
		Assert.Equal(def.eMode.AlphabetS, GameUtils.EnumGet<def.eMode>("AlphabetS"));
		Assert.Throws<ArgumentException>(() => GameUtils.EnumGet<def.eMode>("alphabets"));

		Host.SetScreen(1280, 720);
		Assert.Equal(new Vector2(1280, 720), GameUtils.ScreenSize());

		Transform t = new GameObject("T").transform;
		t.localPosition = new Vector3(1, 2, 3);
		GameUtils.SetTransformX(ref t, 7);
		GameUtils.SetTransformY(ref t, 8);
		Assert.Equal(new Vector3(7, 8, 3), t.localPosition);
		GameUtils.SetTransformZ(ref t, 9);
		Assert.Equal(9, t.localPosition.z);

		int[][] hashes = GameUtils.AnimStateLoad(new[] { new[] { "Idle", "Run" }, new[] { "Jump" } });
		Assert.Equal(Animator.StringToHash("Run"), hashes[0][1]);
		Assert.Equal(Animator.StringToHash("Jump"), hashes[1][0]);
		Assert.Single(hashes[1]);
	});
}
