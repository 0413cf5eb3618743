/*
 * parse_manifest turns manifest text into base info and a list of BundleInfo, each holding its
 * major versions keyed by number. With no second argument it refuses a manifest whose base info or
 * bundles fail its checks, and returns null. Passing false keeps whatever it can read.
 */
using System.Linq;
using Xunit;

// Download manifests: what DownloadManifest keeps of the DLC server's manifest.
public class DownloadManifestTests
{
	[Fact]
	public void valid_bundles_are_kept_with_major_versions_newest_first_and_bad_ones_dropped()
	{
		// Three entries are built to fail: short_md5 has every md5 replaced by three characters,
		// bad_chunk has a 0-byte chunk, and the last entry is a bare string; only animals
		// survives.
		string text = Manifests.manifest(4,
			Manifests.bundle("animals", Manifests.version(1, 9, "1.0", 10), Manifests.version(2, 3, "1.2", 6, 4)),
			Manifests.bundle("short_md5", Manifests.version(1, 0, "1.0", 10).Replace(Manifests.MD5, "abc")),
			Manifests.bundle("bad_chunk", Manifests.version(1, 0, "1.0", 10, 0)),
			"\"not a bundle\"");
		DownloadManifest manifest = DownloadManifest.parse_manifest(text);

		Assert.Equal(4, manifest.ManifestBaseInfo.manifest_file_version);
		DownloadManifest.BundleInfo animals = Assert.Single(manifest.BundleInfoList);
		Assert.Equal("animals", animals.bundle_id);
		// Keys come out newest major first, 2 then 1, and a version's size is the sum of its
		// chunks, 6 + 4 = 10.
		Assert.Equal(new[] { 2, 1 }, animals.major_bundle_versions.Keys);
		DownloadManifest.IndividualBundleInfo newest = animals.major_bundle_versions[2];
		Assert.Equal("2.3", newest.VersionString);
		Assert.Equal(2.3f, newest.VersionFloat);
		Assert.Equal(10, newest.size_in_bytes);
		Assert.Equal(new long[] { 6, 4 }, newest.chunk_info.Select(c => c.size_in_bytes));
	}

	[Fact]
	public void a_manifest_without_valid_base_info_or_any_bundle_is_refused_unless_lenient()
	{
		string bundle = Manifests.bundle("animals", Manifests.version(1, 0, "1.0", 10));
		// With no base_info, or with an array at the top level, the result is null.
		Assert.Null(DownloadManifest.parse_manifest("{\"bundles_info\":[" + bundle + "]}"));
		Assert.Null(DownloadManifest.parse_manifest("[1,2]"));

		// dlc_system_version 0 fails the strict check, yet the lenient parse still reads
		// manifest_file_version 3.
		string no_system = "{\"base_info\":{\"dlc_system_version\":0,\"manifest_file_version\":3},\"bundles_info\":[" + bundle + "]}";
		Assert.Null(DownloadManifest.parse_manifest(no_system));
		DownloadManifest lenient = DownloadManifest.parse_manifest(no_system, false);
		Assert.Equal(3, lenient.ManifestBaseInfo.manifest_file_version);

		// An empty min_app_version makes the only bundle invalid, so the strict parse refuses the
		// manifest for lacking bundles, while the lenient one keeps that bundle.
		Assert.Null(DownloadManifest.parse_manifest(Manifests.manifest(1, Manifests.bundle("animals", Manifests.version(1, 0, "", 10)))));
		Assert.Single(DownloadManifest.parse_manifest(Manifests.manifest(1, Manifests.bundle("animals", Manifests.version(1, 0, "", 10))), false).BundleInfoList);
	}
}
