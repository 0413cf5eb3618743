/*
 * Turns four string-keyed dictionaries (int, float, double, string) into one byte payload,
 * optionally encrypts it with EncryptionKey, and writes it after a 12-byte header of three uints
 * to a .sav file in the save directory. Loading runs the other way: load_bytes_from_path reads the
 * header into the shared s_file_header and returns the payload, preprocess_data decrypts according
 * to that header's flag, and parse_data rebuilds the dictionaries in the same int, float, double,
 * string order. load_from_data takes headerless bytes, as build_serialized_bytes returns them, and
 * decides on decryption from IsEncryptionEnabled instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class SaveStateExporter
{
	public static bool CompressionEnabled { get; set; }
	
	#region Save file keys
	
	/// <summary>
	/// Slot of each uint in the header; NumIndices counts the slots, so header arrays get three
	/// entries and FILE_HEADER_SIZE has to stay NumIndices times four bytes.
	/// </summary>
	private enum FileHeaderIndices : byte
	{
		HeaderSizeIndex = 0,
		SaveFileVersion = 1,
		FileEncryptionIndex = 2,
		
		NumIndices, // should always be last
	}
	
	/// <summary>
	/// Header read by the most recent load_bytes_from_path, or null when that read failed;
	/// preprocess_data reads its encryption flag, so it has to run right after the load that filled
	/// it.
	/// </summary>
	private static uint[] s_file_header = null;
	
	private const byte SAVE_FILE_VERSION = 1;
	
	private const int FILE_HEADER_SIZE = 12; // 12 == 3 * sizeof(uint)
	
	#endregion
	
	#region Encryption methods
	
	private static string s_encryption_key;
	
	public static string EncryptionKey
	{
		get { return s_encryption_key; }
		// Null or empty values are ignored, so once a key is set it can be replaced but never
		// cleared.
		set
		{
			if (string.IsNullOrEmpty(value)) {
				return;
			}
			
			s_encryption_key = value;
		}
	}
	
	private static bool s_is_encryption_enabled;
	
	public static bool IsEncryptionEnabled
	{
		get { return s_is_encryption_enabled; }
		// Disabling always takes effect; a rejected enable leaves the previous state, so
		// EncryptionKey has to be set first.
		set
		{
			// Can't enable encryption but not have an encryption key.
			if (value && string.IsNullOrEmpty(EncryptionKey)) {
				return;
			}
			
			s_is_encryption_enabled = value;
		}
	}

	#endregion
	
	// this is returned for use if we are streaming the file to some online save.
	public static byte[] build_serialized_bytes(Dictionary<string,int> int_dictionary, Dictionary<string,float> float_dictionary, Dictionary<string,double> double_dictionary, Dictionary<string,string> string_dictionary)
	{
		// Each section is serialized before the try block, so an exception here, such as a null
		// string value, reaches the caller instead of producing null.
		byte[] serialized_dict_ints = serialize_dictionary(int_dictionary);
		byte[] serialized_dict_floats = serialize_dictionary(float_dictionary);
		byte[] serialized_dict_doubles = serialize_dictionary(double_dictionary);
		byte[] serialized_dict_strings = serialize_string_dictionary(string_dictionary);
		
		// Example: a null int dictionary gives a 4-byte zero count, so three null numeric
		// dictionaries plus an empty string dictionary total 16 bytes.
		int total_size = serialized_dict_ints.Length + serialized_dict_floats.Length + serialized_dict_doubles.Length + serialized_dict_strings.Length;
		try
		{
			byte[] final_save_data = new byte[total_size];
			uint target_offset = 0; // will be incremented by concatenate_to_final_array
			
			// This order has to match parse_data, which reads ints, floats, doubles, then strings
			// from one running index; the four copies fill final_save_data exactly.
			concatenate_data(serialized_dict_ints, final_save_data, ref target_offset);
			concatenate_data(serialized_dict_floats, final_save_data, ref target_offset);
			concatenate_data(serialized_dict_doubles, final_save_data, ref target_offset);
			concatenate_data(serialized_dict_strings, final_save_data, ref target_offset);
			
			if (IsEncryptionEnabled) {
				// The same array is returned afterwards, so encryption works on it in place; the
				// file header is not part of this buffer and stays unencrypted on disk.
				CryptoUtilities.gc_rc4_byte_encrypt(final_save_data, EncryptionKey);
			}
			
			return final_save_data;
		}
		catch (Exception)
		{
			return null;
		}
	}
	
	/// <summary>
	/// Deletes only the file at get_save_file_path; an empty name or a missing file does nothing.
	/// </summary>
	public static void delete_save_files(string save_filename)
	{
		if (string.IsNullOrEmpty(save_filename)) {
			return;
		}
		
		string save_file_path = get_save_file_path(save_filename);
		if (File.Exists(save_file_path)) {
			File.Delete(save_file_path);
		}
	}
	
	public static string get_save_directory()
	{
		// Prefers the device's internal storage path and falls back to
		// Application.persistentDataPath when that is null or empty.
		string data_path = DeviceUtilities.get_internal_storage_path();
		if (!string.IsNullOrEmpty(data_path)) {
			return data_path;
		}
		
		return Application.persistentDataPath;
	}
	
	// Allocates a new string, which sucks, but o well.  Hoping it isn't too common to search for the same thing back to back.
	//	Shouldn't allocate a new string if we aren't loading a new file though.
	private static string s_save_filename;
	private static string s_save_file_path;
	/// <summary>
	/// Returns an empty string for an empty name or when no directory is found, and nothing is
	/// cached in those cases; a name equal to the last one returns the cached path without asking
	/// get_save_directory again.
	/// </summary>
	public static string get_save_file_path(string save_filename)
	{
		if (string.IsNullOrEmpty(save_filename)) {
			return string.Empty;
		}

		// Cache off the file name for possibly performance?
		if (save_filename == s_save_filename) {
			return s_save_file_path;
		}

		string save_directory = get_save_directory();
		if (string.IsNullOrEmpty(save_directory)) {
			return string.Empty;
		}
		
		s_save_filename = save_filename;
		// Example: name slot1 in directory D becomes D/slot1.sav; the cache fields change only
		// once a directory was found.
		s_save_file_path = string.Format("{0}/{1}.sav", save_directory, save_filename);
		return s_save_file_path;
	}

	public static bool is_file_on_disk(string save_filename)
	{
		string save_file_path = get_save_file_path(save_filename);
		return File.Exists(save_file_path);
	}
	
	/// <summary>
	/// Checks existence first, then fetches the path again, which hits the cache; a missing file
	/// gives null without touching s_file_header.
	/// </summary>
	public static byte[] load_bytes_from_file(string save_filename)
	{
		if (!is_file_on_disk(save_filename)) {
			return null;
		}

		string save_file_path = get_save_file_path(save_filename);
		return load_bytes_from_path(save_file_path);
	}
	
	#region Loading

	/// <summary>
	/// The bytes carry no header, so decryption follows the current IsEncryptionEnabled setting
	/// rather than a stored flag, and it overwrites data.
	/// </summary>
	public static bool load_from_data(byte[] data, ref Dictionary<string,int> int_dictionary, ref Dictionary<string,float> float_dictionary, ref Dictionary<string,double> double_dictionary, ref Dictionary<string,string> string_dictionary)
	{
		if (IsEncryptionEnabled && !decrypt_data_in_place(data)) {
			return false;
		}
		
		return parse_data(data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary);
	}
	
	/// <summary>
	/// On success the ref dictionaries are replaced by new ones, not merged into; the file's own
	/// header decides whether to decrypt.
	/// </summary>
	public static bool load_from_file(string save_filename, ref Dictionary<string,int> int_dictionary, ref Dictionary<string,float> float_dictionary, ref Dictionary<string,double> double_dictionary, ref Dictionary<string,string> string_dictionary)
	{
		byte[] file_data = load_bytes_from_file(save_filename);
		if (file_data == null) {
			return false;
		}
		else {
			return preprocess_data(file_data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary);
		}
	}
	
	/// <summary>
	/// Same as load_from_file but for a full path, bypassing the save directory and the path cache.
	/// </summary>
	public static bool load_from_path(string save_file_path, ref Dictionary<string,int> int_dictionary, ref Dictionary<string,float> float_dictionary, ref Dictionary<string,double> double_dictionary, ref Dictionary<string,string> string_dictionary)
	{
		byte[] file_data = load_bytes_from_path(save_file_path);
		if (file_data == null) {
			return false;
		}
		else {
			return preprocess_data(file_data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary);
		}
	}
	#endregion
	
	#region Saving
	
	// Returns the data that was saved
	public static byte[] save_to_file(string save_filename, Dictionary<string,int> int_dictionary, Dictionary<string,float> float_dictionary, Dictionary<string,double> double_dictionary, Dictionary<string,string> string_dictionary)
	{
		// An empty name returns null before anything is serialized.
		if (string.IsNullOrEmpty(save_filename)) {
			return null;
		}

		byte[] final_data = build_serialized_bytes(int_dictionary, float_dictionary, double_dictionary, string_dictionary);
		if (final_data.is_null_or_empty()) {
			return null;
		}
		
		FileStream file_writer = null;
		try
		{
			// The header records the encryption state at this moment, matching the flag
			// build_serialized_bytes just used for the payload.
			byte[] headerData = create_file_header();
			
			string save_file_path = get_save_file_path(save_filename);
			create_data_directory_if_needed();
			
///////////////////////////////////////////////////////////////////////////////////////////
///////////////////////////////////////////
//  write data to disk
			
			file_writer = new FileStream(save_file_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
			// Header and payload are written back to back; loading splits them again at
			// FILE_HEADER_SIZE.
			file_writer.Write(headerData, 0, headerData.Length);
			file_writer.Write(final_data, 0, final_data.Length);
			file_writer.Close();
			
			// -----------------------   Developer device code   -----------------------
			if (DebugManager.IsDeveloperDevice && Application.platform == RuntimePlatform.Android) {
				// move the save file to a simple location we can copy it from
				file_writer = new FileStream("/sdcard/" + save_filename + ".sav", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
				// Writes the same header and payload as a second copy under /sdcard/, only on
				// Android developer devices; the file in the save directory stays.
				file_writer.Write(headerData, 0, headerData.Length);
				file_writer.Write(final_data, 0, final_data.Length);
				file_writer.Close();
			}
			// -----------------------   END Developer device code   -----------------------
		}
		catch (Exception)
		{
			// Any failure after serialization discards the payload, so the method returns null
			// whether or not a stream was opened.
			final_data = null;
		}
		
		// A null writer means the exception came before the first FileStream was created.
		if (file_writer == null) {
			return null;
		}
		
		try
		{
			// On success the stream is already closed and closing again is harmless; after a
			// failed write this releases the stream that was left open.
			file_writer.Close();
		}
		catch (Exception)
		{
		}
		
		// Returns the payload as written: without the header, and encrypted when encryption was
		// on.
		return final_data;
	}
	
	#endregion
	#region Private loading helpers

	/// <summary>
	/// Returns false when there is no key, otherwise CryptoUtilities' result; the data array itself
	/// is changed.
	/// </summary>
	private static bool decrypt_data_in_place(byte[] data)
	{
		// Sanity check.
		if (string.IsNullOrEmpty(EncryptionKey)) {
			return false;
		}
		
		if (CryptoUtilities.gc_rc4_byte_decrypt(data, EncryptionKey)) {
			return true;
		}

		return false;
	}
	
	private static bool preprocess_data(byte[] data, ref Dictionary<string,int> int_dictionary, ref Dictionary<string,float> float_dictionary, ref Dictionary<string,double> double_dictionary, ref Dictionary<string,string> string_dictionary)
	{
		// Reads the flag stored by the preceding load_bytes_from_path; Convert.ToBoolean treats
		// any non-zero uint as encrypted.
		bool file_has_been_encrypted = Convert.ToBoolean(s_file_header[(int)FileHeaderIndices.FileEncryptionIndex]);
		if (file_has_been_encrypted && !decrypt_data_in_place(data)) {
			return false;
		}

		return parse_data(data, ref int_dictionary, ref float_dictionary, ref double_dictionary, ref string_dictionary);
	}

	/// <summary>
	/// Reads the first 12 bytes as three uints in machine byte order, mirroring create_file_header;
	/// a short file or a failed open gives null. Only the encryption slot is consulted later.
	/// </summary>
	private static uint[] read_file_header(string save_file_path)
	{
		FileStream saveDataReader = null;
		uint[] header_data = null;
		try
		{
			saveDataReader = new FileStream(save_file_path, FileMode.Open, FileAccess.Read, FileShare.Read);

			byte[] raw_header_data = new byte[FILE_HEADER_SIZE];
			int bytes_read = saveDataReader.Read(raw_header_data, 0, FILE_HEADER_SIZE);
			if (bytes_read == FILE_HEADER_SIZE) {
				header_data = new uint[(int)FileHeaderIndices.NumIndices];
				System.Buffer.BlockCopy(raw_header_data, 0, header_data, 0, FILE_HEADER_SIZE);
			}
		}
		catch
		{
		}
		
		if (saveDataReader == null) {
			return null;
		}
		
		try
		{
			saveDataReader.Close();
		}
		catch
		{
		}
		
		return header_data;
	}
	
	/// <summary>
	/// Opens the file twice, once for the header, stored in s_file_header, and once for the payload
	/// after it. Example: a 30-byte file yields an 18-byte payload, while a file of exactly 12
	/// bytes yields null even though s_file_header was set.
	/// </summary>
	public static byte[] load_bytes_from_path(string save_file_path)
	{
		s_file_header = read_file_header(save_file_path);
		if (s_file_header == null) {
			return null;
		}
		
		byte[] file_data = null;
		FileStream saveDataReader = null;
		try {
			saveDataReader = new FileStream(save_file_path, FileMode.Open, FileAccess.Read, FileShare.Read);
			int totalFileSize = (int)saveDataReader.Length;
			if (totalFileSize > FILE_HEADER_SIZE) {
				saveDataReader.Seek(FILE_HEADER_SIZE, SeekOrigin.Begin);

				int size_of_payload = (totalFileSize - FILE_HEADER_SIZE);
				file_data = new byte[size_of_payload];
				int num_bytes_read = saveDataReader.Read(file_data, 0, size_of_payload);
				// A short read drops the whole payload.
				if (num_bytes_read != size_of_payload) {
					file_data = null;
				}
			}
		}
		catch {}
		
		if (saveDataReader == null) {
			return null;
		}
		
		try
		{
			saveDataReader.Close();
		}
		catch {}
		
		return file_data;
	}
	
	#endregion
	#region Private saving helpers

	/// <summary>
	/// The caller sizes target_buffer to fit; afterwards the offset points at the next free byte.
	/// </summary>
	private static void concatenate_data(byte[] source_buffer, byte[] target_buffer, ref uint target_offset)
	{
		System.Buffer.BlockCopy(source_buffer, 0, target_buffer, (int)target_offset, source_buffer.Length);
		target_offset += (uint)(source_buffer.Length);
	}
	
	/// <summary>
	/// Example on a little-endian device with encryption on: the 12 bytes are 0C 00 00 00, 01 00 00
	/// 00, 01 00 00 00.
	/// </summary>
	private static byte[] create_file_header()
	{
		uint[] header_data = new uint[(int)FileHeaderIndices.NumIndices];
		header_data[(int)FileHeaderIndices.HeaderSizeIndex] = FILE_HEADER_SIZE;
		header_data[(int)FileHeaderIndices.SaveFileVersion] = SAVE_FILE_VERSION;
		header_data[(int)FileHeaderIndices.FileEncryptionIndex] = (uint)(IsEncryptionEnabled ? 1 : 0);
		
		byte[] raw_header_data = new byte[FILE_HEADER_SIZE];
		System.Buffer.BlockCopy(header_data, 0, raw_header_data, 0, FILE_HEADER_SIZE);
		return raw_header_data;
	}
		
	private static void create_data_directory_if_needed()
	{
		string save_directory = get_save_directory();
		if (!Directory.Exists(save_directory)) {
			Directory.CreateDirectory(save_directory);
		}
	}
	
	/// <summary>
	/// Byte width used both to pack values and to bound counts when reading; any other type gives
	/// 0, so its values would take no bytes.
	/// </summary>
	private static int get_size_of_type<T>()
	{
		Type type = typeof(T);
		
		if (type == typeof(Int32)) {
			return 4;
		}
		else if (type == typeof(UInt32)) {
			return 4;
		}
		else if (type == typeof(float)) {
			return 4;
		}
		else if (type == typeof(double)) {
			return 8;
		}
		else {
			return 0;
		}
	}
	
	/// <summary>
	/// All four sections share one running index, so a section cut short shifts every later one;
	/// out-of-range reads throw inside BitConverter or Buffer.BlockCopy and become false here.
	/// </summary>
	private static bool parse_data(byte[] data, ref Dictionary<string,int> int_dictionary, ref Dictionary<string,float> float_dictionary, ref Dictionary<string,double> double_dictionary, ref Dictionary<string,string> string_dictionary)
	{
		try
		{
			int save_data_byte_index = 0;
			populate_dictionary<int>(data, ref int_dictionary, ref save_data_byte_index);
			// populate_dictionary leaves the ref untouched when its count check fails, so this
			// test catches that only when the caller passed null.
			if (int_dictionary == null) {
				return false;
			}
			
			populate_dictionary<float>(data, ref float_dictionary, ref save_data_byte_index);
			if (float_dictionary == null) {
				return false;
			}
			
			populate_dictionary<double>(data, ref double_dictionary, ref save_data_byte_index);
			if (double_dictionary == null) {
				return false;
			}
			
			populate_string_dictionary(data, ref string_dictionary, ref save_data_byte_index);
			if (string_dictionary == null) {
				return false;
			}
		}
		catch (Exception)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Section layout: an Int32 count, then count packed values of get_size_of_type bytes each,
	/// then count keys, each an Int32 length followed by that many ASCII bytes.
	/// </summary>
	private static void populate_dictionary<T>(byte[] raw_save_data, ref Dictionary<string,T> dictionary, ref int save_data_byte_index)
	{
		int num_keys = BitConverter.ToInt32(raw_save_data, save_data_byte_index);

		// Check for the end of the valid data in the buffer. 
		if (num_keys < 0 || num_keys > (raw_save_data.Length / (sizeof(Int32) + get_size_of_type<T>()))) {
			// Each entry needs at least four length bytes plus its value, so the count is capped
			// at buffer length over that; for example a 100-byte buffer allows at most 12 int
			// entries.
			return;
		}
		
		save_data_byte_index += 4; // The byte size of a Int32. 
		
		T[] values = new T[num_keys];
		int num_bytes_in_values = num_keys * get_size_of_type<T>();
		// Values are copied as raw bytes in machine byte order, as serialize_dictionary wrote
		// them.
		System.Buffer.BlockCopy(raw_save_data, save_data_byte_index, values, 0, num_bytes_in_values);
		save_data_byte_index += num_bytes_in_values;

		string[] keys = new string[num_keys];
		for (int key_index = 0; key_index < num_keys; ++key_index)
		{
			int num_chars = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
			save_data_byte_index += 4; // The byte size of a Int32. 
			
			// A negative length makes this allocation throw, which parse_data turns into false.
			byte[] ascii_bytes = new byte[num_chars];
			System.Buffer.BlockCopy(raw_save_data, save_data_byte_index, ascii_bytes, 0, num_chars);
			save_data_byte_index += num_chars;
			
			keys[key_index] = Encoding.ASCII.GetString(ascii_bytes);
		}
		
		// Builds a new dictionary, discarding whatever the caller passed; a repeated key keeps the
		// later value.
		dictionary = new Dictionary<string, T>(num_keys);
		for (int i = 0; i < num_keys; ++i)
		{
			string key = keys[i];
			dictionary[key] = values[i];
		}
	}
	
	/// <summary>
	/// Unlike the numeric sections, all values come before all keys, each as an Int32 length
	/// followed by ASCII bytes.
	/// </summary>
	private static void populate_string_dictionary(byte[] raw_save_data, ref Dictionary<string,string> dictionary, ref int save_data_byte_index)
	{
		int num_keys = BitConverter.ToInt32(raw_save_data, save_data_byte_index);

		// Check for the end of the valid data in the buffer. 
		if (num_keys < 0 || num_keys > (raw_save_data.Length / FILE_HEADER_SIZE)) {
			// The count is capped at the buffer length divided by FILE_HEADER_SIZE; a failed check
			// leaves the ref as it was.
			return;
		}
		
		save_data_byte_index += 4; // The byte size of a Int32.

		string[] values = new string[num_keys];
		for (int value_index = 0; value_index < num_keys; ++value_index)
		{
			int num_chars = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
			save_data_byte_index += 4; // The byte size of a Int32.
			
			byte[] ascii_bytes = new byte[num_chars];
			System.Buffer.BlockCopy(raw_save_data, save_data_byte_index, ascii_bytes, 0, num_chars);
			save_data_byte_index += num_chars;
			
			string value = Encoding.ASCII.GetString(ascii_bytes);
			values[value_index] = value;
		}
		
		string[] keys = new string[num_keys];
		for (int key_index = 0; key_index < num_keys; ++key_index)
		{
			int num_chars = BitConverter.ToInt32(raw_save_data, save_data_byte_index);
			save_data_byte_index += 4; // The byte size of a Int32.

			byte[] ascii_bytes = new byte[num_chars];
			System.Buffer.BlockCopy(raw_save_data, save_data_byte_index, ascii_bytes, 0, num_chars);
			save_data_byte_index += num_chars;

			keys[key_index] = Encoding.ASCII.GetString(ascii_bytes);
		}

		dictionary = new Dictionary<string, string>(num_keys);
		for (int i = 0; i < num_keys; ++i)
		{
			string key = keys[i];
			dictionary[key] = values[i];
		}
	}
	
	#endregion
	#region Private seriailzation helpers
	
	/// <summary>
	/// A null dictionary becomes a bare zero count, which reads back as an empty dictionary.
	/// Example: {"hp": 5} as int gives 14 bytes: count 1, value 5, key length 2, then h and p.
	/// </summary>
	private static byte[] serialize_dictionary<T>(Dictionary<string,T> dictionary)
	{
		if (dictionary == null) {
			return BitConverter.GetBytes(0);
		}
		
		byte[] data = null;

		// Get the total number of chars we need to write.  Don't need to check for null since we add ints and string chars, which can't be null.
		int numKeys = dictionary.Count;
		List<string> keys = new List<string>(numKeys);
		List<T> values = new List<T>(numKeys);
		
		int total_number_of_chars = (numKeys * 4); // Number of characters per key, used to store the length of each key.
		
		foreach (var entry in dictionary)
		{
			values.Add(entry.Value);
			keys.Add(entry.Key);
			// Key.Length counts chars; for ASCII keys that equals the bytes Encoding.ASCII writes
			// below.
			total_number_of_chars += entry.Key.Length;
		}

		int size_of_data_type = get_size_of_type<T>(); // Size of the key values in bytes.
		int num_bytes = sizeof(Int32) + (numKeys * size_of_data_type) + total_number_of_chars;
		data = new byte[num_bytes];

		int byteOffset = 0;	// containts the current offset into the buffer

		byte[] numElementsBytes = BitConverter.GetBytes(numKeys);
		Buffer.BlockCopy(numElementsBytes, 0, data, byteOffset, sizeof(Int32));
		byteOffset += sizeof(Int32);

		for (int i = 0; i < values.Count; ++i)
		{
			// Buffer.BlockCopy works on arrays of primitives, so each value is wrapped in a
			// one-element array and copied as raw bytes.
			T[] valuesDataWrapper = new T[] { values[i] };
			Buffer.BlockCopy(valuesDataWrapper, 0, data, byteOffset, size_of_data_type);
			byteOffset += size_of_data_type;
		}

		for (int i = 0; i < numKeys; ++i)
		{
			//////////////////////////////////
			//	KEY LENGTH DATA			//
			//////////////////////////////
			int keyLength = keys[i].Length;
			byte[] keyLengthBytes = BitConverter.GetBytes(keyLength);
			Buffer.BlockCopy(keyLengthBytes, 0, data, byteOffset, sizeof(Int32));
			byteOffset += sizeof(Int32);
			//////////////		END KEY LENGTH DATA			//

			byte[] keyAsBytes = Encoding.ASCII.GetBytes(keys[i]);
			Buffer.BlockCopy(keyAsBytes, 0, data, byteOffset, keyLength);
			byteOffset += keyAsBytes.Length;
		}
		
		return data;
	}
	
	/// <summary>
	/// Values are written before keys, matching populate_string_dictionary. Example: {"a": "xy"}
	/// gives 4 + (4 + 2) + (4 + 1) = 15 bytes.
	/// </summary>
	private static byte[] serialize_string_dictionary(Dictionary<string,string> dictionary)
	{
		if (dictionary == null) {
			return BitConverter.GetBytes(0);
		}

		byte[] data = null;

		// Get the total number of chars we need to write.
		int numKeys = dictionary.Count;
		List<string> keys = new List<string>(numKeys);
		List<string> values = new List<string>(numKeys);
		
		uint total_key_chars = (uint)(numKeys * 4); // Space to write the length of the message
		uint total_value_chars = (uint)(numKeys * 4); // Space to write the length of the message

		foreach (var pair in dictionary)
		{
			keys.Add(pair.Key);
			values.Add(pair.Value);

			total_key_chars += (uint)pair.Key.Length;
			// A null value throws here.
			total_value_chars += (uint)pair.Value.Length;
		}

		// Four bytes for the count, plus each string's length prefix and its chars.
		uint number_of_chars = 4 + total_key_chars + total_value_chars;
		data = new byte[number_of_chars];

		int byteOffset = 0;	// containts the current offset into the buffer

		byte[] numElementsBytes = BitConverter.GetBytes(numKeys);
		Buffer.BlockCopy(numElementsBytes, 0, data, byteOffset, sizeof(Int32));
		byteOffset += sizeof(Int32);
		
		for (int i = 0; i < values.Count; ++i)
		{
			//////////////////////////////////
			//	VALUE LENGTH DATA		//
			//////////////////////////////
			uint valueLength = (uint)values[i].Length;
			byte[] valueLengthBytes = BitConverter.GetBytes(valueLength);
			Buffer.BlockCopy(valueLengthBytes, 0, data, byteOffset, sizeof(Int32));
			byteOffset += sizeof(Int32);
			//////////////	END VALUE LENGTH DATA	//

			byte[] valueAsBytes = Encoding.ASCII.GetBytes(values[i]);
			Buffer.BlockCopy(valueAsBytes, 0, data, byteOffset, (int)valueLength);
			byteOffset += valueAsBytes.Length;
		}

		for (int i = 0; i < numKeys; ++i)
		{
			//////////////////////////////////
			//	KEY LENGTH DATA			//
			//////////////////////////////
			int keyLength = keys[i].Length;
			byte[] keyLengthBytes = BitConverter.GetBytes(keyLength);
			Buffer.BlockCopy(keyLengthBytes, 0, data, byteOffset, sizeof(Int32));
			byteOffset += sizeof(Int32);
			//////////////	END KEY LENGTH DATA			//

			byte[] keyAsBytes = Encoding.ASCII.GetBytes(keys[i]);
			Buffer.BlockCopy(keyAsBytes, 0, data, byteOffset, keyLength);
			byteOffset += keyAsBytes.Length;
		}
		
		return data;
	}
	
	#endregion
}
