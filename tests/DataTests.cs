/*
 * Checks the game's data and loaders against the real project files: every drill question resolves
 * to a movie, word, voice, letter textures and look-alike entries; ResourceManager caches prefabs
 * per path and group; AssetAsyncLoader answers from each place on a later frame; FlashTable and
 * SameCharTable follow their lookup rules; and StringGet matches the language table. The
 * collection turns off parallel runs because the language test changes process-wide environment
 * variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

// The game's data as our tables read it (issue 6), and ResourceManager, AssetAsyncLoader and the
// tables' rules (job 23). Runs alone: the language test changes the process's locale.
[CollectionDefinition(nameof(DataTests), DisableParallelization = true)]
public class DataTestsAlone {}

[Collection(nameof(DataTests))]
public class DataTests
{
	[Fact]
	public void Every_drill_question_has_its_movie_word_letters_textures_and_sounds() => Fresh.Run(() => {
		StringBuilder log = Game.Capture();
		def.CommonInit(def.Scene.TITLE);
		var letters = new HashSet<char>();
		// The three loops cover every question in every drill of every mode, and each failure
		// message names the mode, drill and question.
		for (int m = 0; m < ModeTable.ModeNumGet(); m++)
		{
			JsonData mode = ModeTable.TableGet(m);
			var recon = GameUtils.EnumGet<def.eMode>((string)mode["RECON_MODE"]);
			JsonData menu = mode["MENU"];
			// Each mode must offer at least two drills in its menu.
			Assert.True(menu.Count >= 2, ModeTable.ModeNameGet(m));
			for (int d = 0; d < menu.Count; d++)
				for (int q = 0; q < menu[d]["CONTENT"].Count; q++)
				{
					// As TitleSelectDrillPanel hands it over and ScenePlay.LoadQuestion_Exec reads it.
					string ch = (string)menu[d]["CONTENT"][q];
					// Small-letter modes store capitals in their content, so the question is
					// lowered here. For example, "A" becomes "a", and the word is lowered on the
					// next lines to match.
					if (recon == def.eMode.AlphabetS) ch = ch.ToLower();
					string where = ModeTable.ModeNameGet(m) + "/" + (string)menu[d]["NAME"] + "/" + ch;
					// A single character is looked up through CharTable's movie name, and a longer
					// question through the spelled word.
					string lwf = ch.Length == 1 ? CharTable.FlashNameGet(ch[0]) : FlashTable.FindLWFBySpell(ch);
					Assert.True(lwf != null, where);
					Dictionary<string, string> info = FlashTable.InfoGet(lwf);
					string word = recon == def.eMode.AlphabetS ? info["EN"].ToLower() : info["EN"];
					// The movie's word must contain the question's first character and be no
					// longer than 11 letters. For example, question "a" with the word "apple"
					// passes.
					Assert.True(word.IndexOf(ch[0]) >= 0 && word.Length <= 11, where + " in " + word);
					Assert.True(ResourceManager.AudioClipLoad(def.c_AudioClipPath + info["EN_VOICE"]) != null, where + " voice");
					Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, def.c_LWFPath + lwf + ".lwf")), where + " movie");
					// Collects every letter that appears in any word, so the checks below cover
					// each letter that play can show.
					letters.UnionWith(word);
				}
		}

		int textures = 0;
		// SameCharTbl is read as raw JSON so that its keys can be checked directly.
		JsonData same = JsonMapper.ToObject(ResourceManager.TextLoad(def.c_CharTablePath));
		foreach (char c in letters)
		{
			// TextureLoad answers through a callback, so the count only grows as loads finish.
			CharTable.TextureLoad(c, tex => { if (tex is Texture2D) textures++; });
			Assert.True(ResourceManager.AudioClipLoad(def.c_AudioClipPath + CharTable.VoiceNameGet(c)) != null, c + " voice");
			Assert.True(same.ContainsKey(c.ToString()), c + " look-alikes");
		}
		// Two frames let the pending texture loads answer before the count is compared.
		Host.Frame();
		Host.Frame();
		// Every collected letter must have produced exactly one Texture2D.
		Assert.Equal(letters.Count, textures);
		// A missing font file is logged by AssetAsyncLoader.
		Assert.DoesNotContain("Error", log.ToString());
	});

	[Fact]
	public void ResourceManager_caches_prefabs_and_loads_text_sound_and_png() => Fresh.Run(() => {
		StringBuilder log = Game.Capture();
		Prefabs.Register();
		const string path = "Prefabs/SenseiNG";
		GameObject prefab = ResourceManager.PrefabLoad(path, ResourceManager.eGroup.GUI);
		// A second load of the same path and group returns the same cached object.
		Assert.Same(prefab, ResourceManager.PrefabLoad(path, ResourceManager.eGroup.GUI));
		GameObject made = ResourceManager.PrefabLoadAndInstantiate(path, ResourceManager.eGroup.GUI, new Vector3(1, 2, 3));
		Assert.NotSame(prefab, made);
		Assert.NotNull(made.GetComponent<SenseiNG>());
		Assert.Equal(new Vector3(1, 2, 3), made.transform.localPosition);

		// A failed load is cached as null until its entry is deleted.
		Assert.Null(ResourceManager.PrefabLoad("Prefabs/Later", ResourceManager.eGroup.GUI));
		// Registering the prefab after a failed load does not help: the cached null is returned
		// until PrefabDelete clears the entry.
		Host.RegisterPrefab("Prefabs/Later", () => new GameObject("Later"));
		Assert.Null(ResourceManager.PrefabLoad("Prefabs/Later", ResourceManager.eGroup.GUI));
		ResourceManager.PrefabDelete("Prefabs/Later", ResourceManager.eGroup.GUI);
		Assert.Equal("Later", ResourceManager.PrefabLoad("Prefabs/Later", ResourceManager.eGroup.GUI).name);
		// Deleting lets go of the cached prefab (the engine is asked to destroy no asset), by name,
		// by reference and by group, a failed load included.
		ResourceManager.PrefabDelete("Prefabs/Later", ResourceManager.eGroup.GUI);
		ResourceManager.PrefabDelete(prefab);
		ResourceManager.PrefabLoad("Prefabs/None", ResourceManager.eGroup.MONSTER);
		ResourceManager.PrefabLoad(path, ResourceManager.eGroup.MONSTER);
		// Entries made in two groups, including a failed load, are all dropped here without any
		// error in the log.
		ResourceManager.PrefabDeleteAll();
		Assert.DoesNotContain("Error", log.ToString());
		// After the caches are emptied, the prefab still loads again and instantiates with its
		// component.
		Assert.NotNull(ResourceManager.PrefabLoadAndInstantiate(path, ResourceManager.eGroup.GUI, Vector3.zero).GetComponent<SenseiNG>());

		Assert.Contains("\"apple\"", ResourceManager.TextLoad("Texts/FlashTbl"));
		Assert.Null(ResourceManager.TextLoad("Texts/None"));
		Assert.True(ResourceManager.AudioClipLoad("Sounds/SE001").length > 0);
		Assert.Null(ResourceManager.AudioClipLoad("Sounds/None"));
		// The font placeholders are 1x1 PNGs.
		Texture2D png = ResourceManager.PngTextureLoadFromStreamingAssets("font/kaki_font_0041");
		Assert.Equal(1, png.width);
		Assert.Equal(1, png.height);
	});

	[Fact]
	public void AssetAsyncLoader_loads_from_Resources_StreamingAssets_and_a_file_URI() => Fresh.Run(() => {
		StringBuilder log = Game.Capture();
		var got = new Dictionary<string, object>();
		// Absolute file URIs are built from the project root, so the URI place is tested on real
		// files.
		string uri = "file://" + Path.Combine(Game.Root, "StreamingAssets", "font", "kaki_font_0042.png");
		string textUri = "file://" + Path.Combine(Game.Root, "Resources", "Texts", "FlashTbl.json");
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.Resource, typeof(TextAsset), "Texts/SameCharTbl", o => got["res"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.StramingAsset, typeof(Texture2D), "font/kaki_font_0061", o => got["sa"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.StramingAsset, typeof(Texture2D), "font/none", o => got["missing"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.URI, typeof(Texture2D), uri, o => got["uri"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.URI, typeof(TextAsset), textUri, o => got["uritext"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.Resource, typeof(TextAsset), "Texts/None", o => got["resnone"] = o);
		AssetAsyncLoader.Create(AssetAsyncLoader.ePlace.StramingAsset, typeof(TextAsset), "none", o => got["sanone"] = o);
		// Create answers nothing at once; every callback comes on a later frame.
		Assert.Empty(got);
		Host.Frame();
		Host.Frame();

		// TextAsset requests are answered with raw bytes, which are decoded here as UTF-8.
		Assert.Contains("\"c\": \"C\"", Encoding.UTF8.GetString((byte[])got["res"]));
		Assert.Equal(1, ((Texture2D)got["sa"]).width);
		Assert.Equal(1, ((Texture2D)got["uri"]).height);
		Assert.Contains("\"apple\"", Encoding.UTF8.GetString((byte[])got["uritext"]));
		// A missing file is logged and still answered, with a blank 4x4 texture.
		Assert.Equal(4, ((Texture2D)got["missing"]).width);
		Assert.Contains("Error: AssetAsynLoader Error(read)", log.ToString());
		// A missing text is answered with null.
		Assert.Null(got["resnone"]);
		Assert.Null(got["sanone"]);
		// Each loader removes itself once it has answered.
		Assert.DoesNotContain(Player.ActiveObjects(), g => g.name.StartsWith("AssetAsyncLoader"));
	});

	[Fact]
	public void Tables_look_up_by_letter_by_spelling_and_by_likeness() => Fresh.Run(() => {
		// The log is captured only so that Capture points the engine at the project root.
		Game.Capture();
		FlashTable.Create();
		SameCharTable.Create();
		// By letter: the first movie, in table order, whose word holds it.
		Assert.Equal("apple", FlashTable.InfoGet('E')["ID"]);
		Assert.Equal("dog", FlashTable.InfoGet('G')["ID"]);
		Assert.Null(FlashTable.InfoGet('Z'));
		// By spelling, in either case; a part of a word is no match.
		Assert.Equal("cat", FlashTable.FindLWFBySpell("cat"));
		Assert.Equal("fish", FlashTable.FindLWFBySpell("FISH"));
		// Spelling must match the whole word, so CA does not find cat.
		Assert.Null(FlashTable.FindLWFBySpell("CA"));
		Assert.Equal("word_cat", FlashTable.InfoGet("cat")["EN_VOICE"]);
		// A second Create reads nothing again.
		FlashTable.Create();

		// Look-alikes: letter by letter, through SameCharTbl.
		Assert.True(SameCharTable.isSame('c', 'C'));
		// Look-alikes follow SameCharTbl, where c and C pair but a and A do not. Word comparison
		// therefore fails on cat against CAT and on any length difference.
		Assert.False(SameCharTable.isSame('a', 'A'));
		Assert.True(SameCharTable.isSame("cos", "COS"));
		Assert.False(SameCharTable.isSame("cat", "CAT"));
		Assert.False(SameCharTable.isSame("CAT", "CATS"));
		Assert.False(SameCharTable.isSame('#', 'A'));   // no key: no look-alikes
	});

	// ResourceManager.StringGet reads the table of the system language (from LC_ALL or LANG).
	[Fact]
	public void StringGet_answers_every_key_the_scripts_read_in_both_languages()
	{
		// The locale variables are process-wide, so their old values are saved here and put back
		// in the finally block.
		string all = Environment.GetEnvironmentVariable("LC_ALL"), lang = Environment.GetEnvironmentVariable("LANG");
		try
		{
			// Each locale gets its own Fresh.Run, so the game's statics start over under the new
			// variables.
			foreach (string locale in new[] { "ja_JP.UTF-8", "en_US.UTF-8" })
			{
				Environment.SetEnvironmentVariable("LC_ALL", locale);
				Environment.SetEnvironmentVariable("LANG", locale);
				Fresh.Run(() => {
					StringBuilder log = Game.Capture();
					bool jp = Environment.GetEnvironmentVariable("LANG").StartsWith("ja");
					JsonData table = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Game.Root, "Resources", "Texts", jp ? "Strings_jp.json" : "Strings_en.json")));
					var keys = new HashSet<string>();
					// Keys are found by scanning the game's sources for StringGet calls with a
					// string literal, so keys passed any other way are not checked.
					foreach (string file in Directory.GetFiles(Path.Combine(Game.Root, "src"), "*.cs"))
						foreach (Match k in Regex.Matches(File.ReadAllText(file), "StringGet\\s*\\(\\s*\"(\\w+)\""))
							keys.Add(k.Groups[1].Value);
					// Guards against a regex that silently matches nothing.
					Assert.Contains("DLG_PAYMENT_CONFIRM", keys);
					foreach (string key in keys)
						Assert.True((string)table[key] == ResourceManager.StringGet(key), key);
					Assert.Contains("Language = " + (jp ? "Japanese" : "English"), log.ToString());
					string confirm = ResourceManager.StringGet("DLG_PAYMENT_CONFIRM");
					// The payment confirmation text must carry both format placeholders, {0} and
					// {1}.
					Assert.Contains("{0}", confirm);
					Assert.Contains("{1}", confirm);
					Assert.Equal("", ResourceManager.StringGet("IAB_PUBLIC_KEY"));
				});
			}
		}
		finally
		{
			// Setting a variable to null removes it, so a variable that was unset before the test
			// is unset again.
			Environment.SetEnvironmentVariable("LC_ALL", all);
			Environment.SetEnvironmentVariable("LANG", lang);
		}
	}
}
