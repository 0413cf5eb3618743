// Stand-in for the maker's download content servers, which the game's DownloadManager reads over
// HTTPS (through HttpsServer):
//   dlc-manifest.studio.example/dlc.php?key=<key>  answers the URL of the key's current manifest,
//                                                   https://dlc.studio.example/<key>/manifest-v<version>.json;
//   dlc.studio.example/<key>/manifest-v<version>.json  that manifest;
//   dlc.studio.example/<key>/bundles/<id>/<id>-v<major>.<minor>-part<n>  chunk n of a bundle.
// The key is "v<system version>/<game>/<platform>". Everything is read from a folder laid out as those
// paths: <Folder>/<key>/bundles/<id>/<id>-v<major>.<minor> is a bundle file. The manifest lists, for
// each bundle and major version, its newest minor version with its size, MD5 and chunks of CHUNK_SIZE
// bytes, usable from any app version; the manifest's version is the time its newest bundle file was
// written (epoch seconds). The folder that ships (stubs/Servers/Content) holds blank bundles, as there
// is no art: the engine stand-in loads a bundle file as a bundle with no assets. Host names point at
// this machine by the hosts setting (start/hosts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

public static class ContentServer
{
	public const string MANIFEST_HOST = "dlc-manifest.studio.example";
	public const string CONTENT_HOST = "dlc.studio.example";
	public const int CHUNK_SIZE = 1 << 20;

	public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Content");

	const string KEY = @"(?<key>v\d+/[\w-]+/[\w-]+)";
	static readonly Regex MANIFEST_KEY = new Regex("^" + KEY + "$");
	static readonly Regex MANIFEST = new Regex("^/" + KEY + @"/manifest-v(?<version>\d+)\.json$");
	static readonly Regex CHUNK = new Regex("^/" + KEY + @"/bundles/(?<id>[\w-]+)/(?<file>[\w-]+-v\d+\.\d+)-part(?<chunk>\d+)$");
	static readonly Regex BUNDLE_FILE = new Regex(@"^(?<id>.+)-v(?<major>\d+)\.(?<minor>\d+)$");

	/// <summary>Starts serving both hosts; false where HttpsServer can't listen.</summary>
	public static bool start()
	{
		return HttpsServer.serve(MANIFEST_HOST, manifest_url) && HttpsServer.serve(CONTENT_HOST, content);
	}

	static (int, string, byte[]) manifest_url(string target)
	{
		string key = target.StartsWith("/dlc.php?key=") ? Uri.UnescapeDataString(target.Substring("/dlc.php?key=".Length)) : null;
		long version = key != null && MANIFEST_KEY.IsMatch(key) ? manifest_version(key) : -1;
		if (version < 0) return (404, null, null);
		return (200, "text/plain", Encoding.UTF8.GetBytes("https://" + CONTENT_HOST + "/" + key + "/manifest-v" + version + ".json"));
	}

	static (int, string, byte[]) content(string target)
	{
		Match match = MANIFEST.Match(target);
		if (match.Success) {
			string key = match.Groups["key"].Value;
			if (manifest_version(key).ToString() != match.Groups["version"].Value) return (404, null, null);
			return (200, "application/json", Encoding.UTF8.GetBytes(manifest(key).ToString()));
		}
		match = CHUNK.Match(target);
		string path = match.Success ? Path.Combine(Folder, match.Groups["key"].Value, "bundles", match.Groups["id"].Value, match.Groups["file"].Value) : null;
		if (path == null || !File.Exists(path) || !match.Groups["file"].Value.StartsWith(match.Groups["id"].Value + "-v")) return (404, null, null);
		byte[] bundle = File.ReadAllBytes(path);
		long start = long.Parse(match.Groups["chunk"].Value) * CHUNK_SIZE;
		if (start >= bundle.Length) return (404, null, null);
		return (200, "application/octet-stream", bundle.Skip((int)start).Take(CHUNK_SIZE).ToArray());
	}

	/// <summary>The bundle files under the key, by bundle id.</summary>
	static IEnumerable<FileInfo> bundles(string key)
	{
		var folder = new DirectoryInfo(Path.Combine(Folder, key, "bundles"));
		if (!folder.Exists) return new FileInfo[0];
		return folder.GetDirectories().SelectMany(d => d.GetFiles().Where(f => BUNDLE_FILE.Match(f.Name).Groups["id"].Value == d.Name));
	}

	/// <summary>The time the key's newest bundle file was written, in epoch seconds; -1 where it has none.</summary>
	static long manifest_version(string key)
	{
		var files = bundles(key).ToList();
		return files.Count == 0 ? -1 : new DateTimeOffset(files.Max(f => f.LastWriteTimeUtc)).ToUnixTimeSeconds();
	}

	static JObject manifest(string key)
	{
		var bundles_info = new JArray();
		foreach (var bundle in bundles(key).GroupBy(f => f.Directory.Name)) {
			var versions = new JObject();
			foreach (var major in bundle.GroupBy(f => int.Parse(BUNDLE_FILE.Match(f.Name).Groups["major"].Value))) {
				FileInfo newest = major.OrderBy(f => int.Parse(BUNDLE_FILE.Match(f.Name).Groups["minor"].Value)).Last();
				byte[] data = File.ReadAllBytes(newest.FullName);
				var chunks = new JArray();
				for (int start = 0; start < data.Length; start += CHUNK_SIZE) {
					byte[] chunk = data.Skip(start).Take(CHUNK_SIZE).ToArray();
					chunks.Add(new JObject { ["size_in_bytes"] = chunk.Length, ["md5"] = md5(chunk) });
				}
				versions[major.Key.ToString()] = new JObject {
					["minor_bundle_version"] = int.Parse(BUNDLE_FILE.Match(newest.Name).Groups["minor"].Value),
					["size_in_bytes"] = data.Length,
					["md5"] = md5(data),
					["min_app_version"] = "0",
					["chunk_info"] = chunks,
				};
			}
			bundles_info.Add(new JObject { ["bundle_id"] = bundle.Key, ["major_bundle_versions"] = versions });
		}
		return new JObject {
			["base_info"] = new JObject { ["dlc_system_version"] = int.Parse(key.Substring(1, key.IndexOf('/') - 1)), ["manifest_file_version"] = manifest_version(key) },
			["bundles_info"] = bundles_info,
		};
	}

	static string md5(byte[] data)
	{
		return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
	}
}
