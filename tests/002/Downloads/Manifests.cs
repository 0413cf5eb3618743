// Download manifests written as the DLC server writes them.
public static class Manifests
{
	/// <summary>
	/// Used as the md5 of every version and chunk; DownloadManifestTests replaces it to make an
	/// invalid one.
	/// </summary>
	public const string MD5 = "0123456789abcdef0123456789abcdef";

	/// <summary>
	/// Builds one "major":{...} member whose size_in_bytes is the sum of the chunks: chunks 6 and 4
	/// give 10 and two chunk_info entries, and no chunks give size 0 and an empty list.
	/// </summary>
	public static string version(int major, int minor, string min_app, params long[] chunks)
	{
		string chunk_text = string.Empty;
		long size = 0;
		foreach (long chunk in chunks)
		{
			chunk_text += (chunk_text.Length > 0 ? "," : string.Empty) + "{\"size_in_bytes\":" + chunk + ",\"md5\":\"" + MD5 + "\"}";
			size += chunk;
		}

		return "\"" + major + "\":{\"minor_bundle_version\":" + minor + ",\"size_in_bytes\":" + size + ",\"md5\":\"" + MD5
			+ "\",\"min_app_version\":\"" + min_app + "\",\"chunk_info\":[" + chunk_text + "]}";
	}

	public static string bundle(string id, params string[] versions)
	{
		return "{\"bundle_id\":\"" + id + "\",\"major_bundle_versions\":{" + string.Join(",", versions) + "}}";
	}

	public static string manifest(int file_version, params string[] bundles)
	{
		// dlc_system_version is always 1, and the unused "extra" member shows that parsing accepts
		// fields it does not read.
		return "{\"base_info\":{\"dlc_system_version\":1,\"manifest_file_version\":" + file_version + "},\"bundles_info\":[" + string.Join(",", bundles) + "],\"extra\":1}";
	}
}
