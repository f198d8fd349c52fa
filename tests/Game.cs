using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// What the tests share: the project's folder, the captured log, a player on a prefs file of its
/// own and the way to its drills. Call these inside a Fresh.Run body, so each starts from a fresh game.
/// </summary>
public static class Game
{
	public static readonly string Root = Path.GetFullPath(Path.Combine(Here(), ".."));
	static string Here([CallerFilePath] string path = null) { return Path.GetDirectoryName(path); }

	// Points the engine at the project and collects its log.
	public static StringBuilder Capture()
	{
		Host.ProjectRoot = Root;
		var log = new StringBuilder();
		Host.Log = line => log.AppendLine(line);
		return log;
	}

	// A player at the title, as `dotnet run --project stubs/Player` starts it.
	public static Player Start(out StringBuilder log, int width = 1024, int height = 768)
	{
		log = Capture();
		return new Player(width, height, Path.GetTempFileName());
	}

	// A player at the title with its menu open (and ready for taps).
	public static Player Menu(out StringBuilder log, int width = 1024, int height = 768)
	{
		Player p = Start(out log, width, height);
		p.Wait(4);
		return p;
	}

	// Taps each, as a person would, waiting two seconds after each.
	public static void Go(Player p, params string[] names)
	{
		foreach (string n in names) { Assert.True(p.Tap(n), n); p.Wait(2); }
	}

	// From the menu to drill A-E of the capital letters at that difficulty; returns once the first
	// question's movie has shrunk and writing has started.
	public static void ToDrill(Player p, string difficulty)
	{
		Go(p, "StartButton", "00AlphabetLButton", difficulty, "A-E");
		p.Wait(3);
	}

	// How many log lines read exactly this.
	public static int Lines(StringBuilder log, string line)
	{
		return log.ToString().Split('\n').Count(l => l.TrimEnd('\r') == line);
	}
}
