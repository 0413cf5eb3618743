/*
 * File-system helpers that delete trees, copy files and directories, split a file into fixed-size
 * chunk files, clear the read-only flag and build relative paths. Null or missing inputs mostly
 * return early without throwing. IO errors from the underlying calls propagate, except in
 * set_path_writeable, which logs them.
 */
using System;
using System.IO;
using System.Collections.Generic;

public static class FileHelper
{
	private const int SPLIT_FILE_READ_BUFFER_SIZE_BYTES = 4096;
	
	public static void delete_file_system_info(FileSystemInfo file_system_info)
	{
		if (file_system_info == null) {
			return;
		}
		
		// Children are deleted first because a directory must be empty before Delete removes it.
		var directory_info = file_system_info as DirectoryInfo;
		if (directory_info != null) {
			foreach (var child_info in directory_info.GetFileSystemInfos()) {
				delete_file_system_info(child_info);
			}
		}

		// Resetting to Normal clears read-only so Delete is not refused.
		file_system_info.Attributes = FileAttributes.Normal;
		file_system_info.Delete();
	}
	
	public static void copy_file(FileInfo src_file, DirectoryInfo dest_dir, string new_name = null)
	{
		if (src_file == null || dest_dir == null) {
			return;
		}

		src_file.Refresh();
		if (!src_file.Exists) {
			return;
		}
		
		dest_dir.Refresh();
		if (!dest_dir.Exists) {
			dest_dir.Create();
		}

		File.Copy(src_file.FullName, Path.Combine(dest_dir.FullName, new_name ?? src_file.Name), true);
	}
	
	/// <summary>
	/// http://stackoverflow.com/questions/827092/how-to-copy-a-directory-and-its-contents-into-another-directory
	/// </summary>
	public static void copy_directory(DirectoryInfo src_dir, DirectoryInfo dest_dir, bool only_copy_files_in_root = false)
	{
		if (src_dir == null || dest_dir == null) {
			return;
		}

		src_dir.Refresh();
		if (!src_dir.Exists) {
			return;
		}

		dest_dir.Refresh();
		if (!dest_dir.Exists) {
			dest_dir.Create();
		}
		
		var files = src_dir.GetFiles();
		foreach (var file_info in files) {
			File.Copy(file_info.FullName, Path.Combine(dest_dir.FullName, file_info.Name), true);
		}
		
		if (only_copy_files_in_root) {
			return; // Leave out deeper directories.
		}

		var sub_dirs = src_dir.GetDirectories();
		foreach (var sub_dir in sub_dirs) {
			// Only reached when deeper levels are wanted, so the default false suits the
			// recursion.
			copy_directory(sub_dir, new DirectoryInfo(Path.Combine(dest_dir.FullName, sub_dir.Name)));
		}
	}
	
	public static List<FileInfo> split_file(string input_path, string output_base_path, int chunk_size)
	{
		if (string.IsNullOrEmpty(input_path)
			|| string.IsNullOrEmpty(output_base_path) 
			|| chunk_size <= 0) {

			return null;
		}
		
		byte[] buffer = new byte[SPLIT_FILE_READ_BUFFER_SIZE_BYTES];
		List<FileInfo> chunk_file_infos = new List<FileInfo> ();
		using (FileStream stream = File.OpenRead (input_path)) {
			int file_idx = 0;
			while (stream.Position < stream.Length) {
				// Chunks are named by appending a zero-based index, so base "out.part" gives
				// out.part0, out.part1 and so on.
				var chunk_file_path = output_base_path + file_idx;
				// Clears read-only on a leftover chunk so File.Create can overwrite it.
				set_path_writeable (chunk_file_path);
				using (FileStream writeStream = File.Create (chunk_file_path)) {
					int remaining = chunk_size;
					int bytesRead;
					// Reads at most the buffer size per call and stops at chunk_size or end of
					// input. A 10000-byte file with chunk_size 4096 yields chunks of 4096, 4096
					// and 1808 bytes.
					while (remaining > 0 && (bytesRead = stream.Read (buffer, 0, UnityEngine.Mathf.Min(remaining, SPLIT_FILE_READ_BUFFER_SIZE_BYTES))) > 0) {
						writeStream.Write (buffer, 0, bytesRead);
						remaining -= bytesRead;
					}
				}
				
				chunk_file_infos.Add(new FileInfo(chunk_file_path));
				++file_idx;
			}
		}
		return chunk_file_infos;
	}
	
	/// <summary>
	/// Sets the path to be non readonly.
	/// </summary>
	public static void set_path_writeable(string path)
	{
		if (!File.Exists(path) && !Directory.Exists(path)) {
			return;
		}
		
		try {
			File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
		} catch (Exception ex) {
			UnityEngine.Debug.LogError("FileHelper: set_path_writeable: Failed with exception: " + ex);
		}
	}

	public static string make_relative_path(string working_path, string target_path)
	{
		// http://stackoverflow.com/questions/703281/getting-path-relative-to-the-current-working-directory
		var from_uri = new Uri(working_path);
		var to_uri = new Uri(target_path);
		
		// Both paths must be absolute for Uri. A working path without a trailing slash counts from
		// its parent, so C:/a/b to C:/a/b/c.txt gives b/c.txt.
		var relative_uri = from_uri.MakeRelativeUri(to_uri);
		return Uri.UnescapeDataString(relative_uri.ToString());
	}
}
