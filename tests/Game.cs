using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

/// <summary>
/// What the tests share: the project's folder, the captured log, and a player on a prefs file of its
/// own. Call these inside a Fresh.Run body, so each starts from a fresh game.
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
}
