// Stand-in for the cross-promotion CDN (crosspromo-cdn.example), which the game's CrossPromo reads over
// HTTPS (through HttpsServer): it serves the files that CrossPromo asks for, Version<v>/FileVersions.json,
// Version<v>/<campaign>/<campaign>.json and each placement's image Version<v>/<campaign>/<campaign>_<placement>.png,
// from a folder laid out as those paths; a path the folder does not hold is not found. The folder that
// ships (stubs/Servers/CrossPromo) holds one campaign, with a blank image as there is no art. The host
// name points at this machine by the hosts setting (start/hosts).
using System;
using System.IO;
using System.Text.RegularExpressions;

public static class CrossPromoServer
{
	public const string HOST = "crosspromo-cdn.example";

	public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "CrossPromo");

	static readonly Regex FILE = new Regex(@"^/(?<path>Version[\w.-]+/([\w.-]+/)?[\w-]+\.(json|png))$");

	/// <summary>Starts serving the host; false where HttpsServer can't listen.</summary>
	public static bool start()
	{
		return HttpsServer.serve(HOST, answer);
	}

	static (int, string, byte[]) answer(string target)
	{
		Match match = FILE.Match(target);
		string path = match.Success ? Path.Combine(Folder, match.Groups["path"].Value) : null;
		if (path == null || !File.Exists(path)) return (404, null, null);
		return (200, path.EndsWith(".png") ? "image/png" : "application/json", File.ReadAllBytes(path));
	}
}
