/*
 * Keeps all save data in memory as four string-keyed maps of int, float, double and string values,
 * loads them once when the class is first used, and hands them to SaveStateExporter to write.
 * Every richer type is spread over those maps: bools and enums as ints, dates and time spans as
 * numeric strings, a Vector3 as three floats under X/Y/Z suffixes, a transform as three Vector3
 * under T/R/S, and a bit array as 32-bit int chunks plus a length key. Setters raise
 * IsDataModified only when a stored value really changes, and save_game_state writes only when
 * that flag is set and the last load succeeded. The patch methods move or merge a value from an
 * old key into a new one and then remove the old key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class SaveSystem
{
	/// <summary>
	/// Runs once, before the first use of any member, so the first get or set triggers the initial
	/// load. The empty maps made here are what remain if that load fails, because a failed load
	/// leaves the current maps in place.
	/// </summary>
	static SaveSystem()
	{
		SaveSystem.on_save_system_load_started_event = null;
		SaveSystem.on_save_system_load_finished_event = null;
		SaveSystem.s_int_save_data = new Dictionary<string, int>();
		SaveSystem.s_float_save_data = new Dictionary<string, float>();
		SaveSystem.s_double_save_data = new Dictionary<string, double>();
		SaveSystem.s_string_save_data = new Dictionary<string, string>();
		// Key and encryption flag are given to the exporter before any load, so the first file
		// read already uses them.
		SaveStateExporter.EncryptionKey = SaveSystem.ENCRYPTION_KEY;
		SaveStateExporter.IsEncryptionEnabled = true;
		// On a device DebugManager reports as a developer device, a seed save file at a fixed path
		// is loaded in place of the normal save when it exists; every other case loads the default
		// save.
		if (!DebugManager.IsDeveloperDevice)
		{
			// No handler can be attached before this constructor has run, so the load events
			// raised by this first load reach no listener.
			SaveSystem.load_game_state("ZooSave", null);
		}
		else
		{
			string text = string.Empty;
			text = string.Format("{0}/{1}.sav", "/sdcard", "ZooSeed");
			if (System.IO.File.Exists(text))
			{
				SaveSystem.load_seed(text);
			}
			else
			{
				SaveSystem.load_game_state("ZooSave", null);
			}
		}
	}

	/// <summary>
	/// Set by any setter that changes a stored value; cleared only when save_game_state gets a
	/// non-null result from the exporter. Loading, clearing and deleting keys do not touch it.
	/// </summary>
	public static bool IsDataModified { get; private set; }

	/// <summary>
	/// While false, save_game_state returns null without writing anything.
	/// </summary>
	public static bool IsLoadSuccessful { get; private set; }

	public static event Action on_save_system_load_started_event;

	public static event Action on_save_system_load_finished_event;

	/// <summary>
	/// Empties the maps in memory only; unlike delete_all it leaves the save files alone and does
	/// not set IsDataModified, so a later save writes only if another change happens.
	/// </summary>
	public static void clear_all()
	{
		SaveSystem.s_int_save_data.Clear();
		SaveSystem.s_float_save_data.Clear();
		SaveSystem.s_double_save_data.Clear();
		SaveSystem.s_string_save_data.Clear();
	}

	/// <summary>
	/// Removes a value and, for composite types, every key the matching setter spread it over.
	/// Example: Transform with key "Pen" removes PenTX, PenTY, PenTZ, PenRX, PenRY, PenRZ, PenSX,
	/// PenSY and PenSZ. Removals do not set IsDataModified.
	/// </summary>
	public static void delete_key(string save_key, SaveKeyType type = SaveKeyType.Other)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		switch (type)
		{
		// The same key name may sit in more than one map, so it is removed from all four.
		case SaveKeyType.Other:
			if (SaveSystem.s_int_save_data.ContainsKey(save_key))
			{
				SaveSystem.s_int_save_data.Remove(save_key);
			}
			if (SaveSystem.s_float_save_data.ContainsKey(save_key))
			{
				SaveSystem.s_float_save_data.Remove(save_key);
			}
			if (SaveSystem.s_double_save_data.ContainsKey(save_key))
			{
				SaveSystem.s_double_save_data.Remove(save_key);
			}
			if (SaveSystem.s_string_save_data.ContainsKey(save_key))
			{
				SaveSystem.s_string_save_data.Remove(save_key);
			}
			break;
		case SaveKeyType.BitArray:
		{
			// The chunk count comes from the stored length: a length of 40 gives two chunks, key00
			// and key01. With no length, or one of zero or less, nothing is removed.
			int num = SaveSystem.get_int(save_key + "len", 0);
			if (num <= 0)
			{
				return;
			}
			int num2 = Mathf.CeilToInt((float)num * ONE_OVER_32f);
			for (int i = 0; i < num2; i++)
			{
				SaveSystem.delete_key(save_key + i.ToString("00"), SaveKeyType.Other);
			}
			SaveSystem.delete_key(save_key + "len", SaveKeyType.Other);
			break;
		}
		case SaveKeyType.Vector3:
			SaveSystem.delete_key(save_key + "X", SaveKeyType.Other);
			SaveSystem.delete_key(save_key + "Y", SaveKeyType.Other);
			SaveSystem.delete_key(save_key + "Z", SaveKeyType.Other);
			break;
		case SaveKeyType.Transform:
			SaveSystem.delete_key(save_key, SaveKeyType.Position);
			SaveSystem.delete_key(save_key, SaveKeyType.Rotation);
			SaveSystem.delete_key(save_key, SaveKeyType.Scale);
			break;
		case SaveKeyType.Position:
			SaveSystem.delete_key(save_key + "T", SaveKeyType.Vector3);
			break;
		case SaveKeyType.Rotation:
			SaveSystem.delete_key(save_key + "R", SaveKeyType.Vector3);
			break;
		case SaveKeyType.Scale:
			SaveSystem.delete_key(save_key + "S", SaveKeyType.Vector3);
			break;
		}
	}

	/// <summary>
	/// Removes every key in all four maps whose name contains partial_key anywhere, not only as a
	/// prefix: "pen" matches "pen1", "pen12" and also "open".
	/// </summary>
	public static void delete_matching_keys(string partial_key)
	{
		// The list is sized to the largest map so it never has to grow, and it is reused for each
		// map in turn.
		int val = Mathf.Max(new int[]
		{
			SaveSystem.s_int_save_data.Count,
			SaveSystem.s_float_save_data.Count,
			SaveSystem.s_double_save_data.Count,
			SaveSystem.s_string_save_data.Count
		});
		List<string> list = new List<string>(val);
		// Format placeholders {0} through {3} are removed from the pattern before matching.
		partial_key = partial_key.Replace("{0}", string.Empty).Replace("{1}", string.Empty).Replace("{2}", string.Empty).Replace("{3}", string.Empty);
		// Matching keys are gathered first and removed only after enumeration ends, so no map
		// changes while it is being enumerated.
		using (Dictionary<string, int>.Enumerator enumerator = SaveSystem.s_int_save_data.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, int> keyValuePair = enumerator.Current;
				if (keyValuePair.Key.Contains(partial_key))
				{
					list.Add(keyValuePair.Key);
				}
			}
		}
		list.ForEach(delegate(string x)
		{
			SaveSystem.s_int_save_data.Remove(x);
		});
		list.Clear();
		using (Dictionary<string, float>.Enumerator enumerator2 = SaveSystem.s_float_save_data.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				KeyValuePair<string, float> keyValuePair2 = enumerator2.Current;
				if (keyValuePair2.Key.Contains(partial_key))
				{
					list.Add(keyValuePair2.Key);
				}
			}
		}
		list.ForEach(delegate(string x)
		{
			SaveSystem.s_float_save_data.Remove(x);
		});
		list.Clear();
		using (Dictionary<string, double>.Enumerator enumerator3 = SaveSystem.s_double_save_data.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				KeyValuePair<string, double> keyValuePair3 = enumerator3.Current;
				if (keyValuePair3.Key.Contains(partial_key))
				{
					list.Add(keyValuePair3.Key);
				}
			}
		}
		list.ForEach(delegate(string x)
		{
			SaveSystem.s_double_save_data.Remove(x);
		});
		list.Clear();
		using (Dictionary<string, string>.Enumerator enumerator4 = SaveSystem.s_string_save_data.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				KeyValuePair<string, string> keyValuePair4 = enumerator4.Current;
				if (keyValuePair4.Key.Contains(partial_key))
				{
					list.Add(keyValuePair4.Key);
				}
			}
		}
		list.ForEach(delegate(string x)
		{
			SaveSystem.s_string_save_data.Remove(x);
		});
		list.Clear();
	}

	/// <summary>
	/// Deletes the named save files through the exporter, then empties the maps. An empty or null
	/// filename does nothing at all, not even the clearing.
	/// </summary>
	public static void delete_all(string filename = "ZooSave")
	{
		if (string.IsNullOrEmpty(filename))
		{
			return;
		}
		SaveStateExporter.delete_save_files(filename);
		SaveSystem.s_int_save_data.Clear();
		SaveSystem.s_float_save_data.Clear();
		SaveSystem.s_double_save_data.Clear();
		SaveSystem.s_string_save_data.Clear();
	}

	/// <summary>
	/// Rebuilds a BitArray from the chunks set_bit_array wrote. Its size is the larger of the
	/// stored length and default_size. Example: stored length 64, default_size 100 gives 100 bits;
	/// chunks 00 and 01 fill bits 0 to 63 and bits 64 to 99 keep default_value.
	/// </summary>
	public static BitArray get_bit_array(string save_key_prefix, int default_size, bool default_value = false)
	{
		if (string.IsNullOrEmpty(save_key_prefix))
		{
			return new BitArray(0);
		}
		// A length of -1 means the key is missing, which falls through to a fresh array of
		// default_size filled with default_value.
		int @int = SaveSystem.get_int(save_key_prefix + "len", -1);
		if (@int > 0)
		{
			BitArray bitArray = null;
			if (default_size > @int)
			{
				bitArray = new BitArray(default_size, default_value);
			}
			else
			{
				bitArray = new BitArray(@int, default_value);
			}
			int num = Mathf.CeilToInt((float)@int * ONE_OVER_32f);
			for (int i = 0; i < num; i++)
			{
				int @int2 = SaveSystem.get_int(save_key_prefix + i.ToString("00"), 0);
				for (int j = 0; j < 32; j++)
				{
					// Stops inside the last chunk once the array's end is reached.
					if (i * 32 + j >= bitArray.Count)
					{
						break;
					}
					// Bit j of chunk i maps to index i*32+j, least significant bit first, matching
					// the packing in set_bit_array.
					bitArray[i * 32 + j] = ((@int2 >> j & 1) == 1);
				}
			}
			return bitArray;
		}
		return new BitArray(default_size, default_value);
	}

	public static bool get_bool(string save_key, bool default_value = false)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_value;
		}
		// Bools live in the int map; any nonzero int reads as true, and a missing key reads as
		// default_value.
		return SaveSystem.get_int(save_key, default_value ? 1 : 0) != 0;
	}

	public static DateTime get_date(string save_key)
	{
		return SaveSystem.get_date(save_key, TimeHelper.DEFAULT_DATE);
	}

	/// <summary>
	/// Reads a numeric string from the string map and decodes it with DateTime.FromBinary, the
	/// inverse of set_date. A missing key, text that is not a long, or a number FromBinary rejects
	/// all return default_date.
	/// </summary>
	public static DateTime get_date(string save_key, DateTime default_date)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_date;
		}
		string text = null;
		if (!SaveSystem.s_string_save_data.TryGetValue(save_key, out text))
		{
			return default_date;
		}
		long num = 0L;
		if (!long.TryParse(text, out num))
		{
			return default_date;
		}
		try
		{
			return DateTime.FromBinary(num);
		}
		catch (Exception)
		{
		}
		return default_date;
	}

	/// <summary>
	/// Each typed getter reads only its own map, so a value stored with set_int is not seen by
	/// get_double or get_float, which return their default.
	/// </summary>
	public static double get_double(string save_key, double default_value = 0.0)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_value;
		}
		if (SaveSystem.s_double_save_data.ContainsKey(save_key))
		{
			return SaveSystem.s_double_save_data[save_key];
		}
		return default_value;
	}

	public static TEnum get_enum<TEnum>(string save_key, TEnum default_value) where TEnum : struct
	{
		// When EnumHelper.get_string yields null or empty for default_value, the default is
		// returned without reading the map.
		string text = EnumHelper.get_string<TEnum>(default_value);
		if (string.IsNullOrEmpty(text))
		{
			return default_value;
		}
		int num = 0;
		if (!SaveSystem.s_int_save_data.TryGetValue(save_key, out num))
		{
			return default_value;
		}
		// The boxed int unboxes to TEnum only when the enum's underlying type is int.
		return (TEnum)((object)num);
	}

	public static float get_float(string save_key, float default_value = 0f)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_value;
		}
		if (SaveSystem.s_float_save_data.ContainsKey(save_key))
		{
			return SaveSystem.s_float_save_data[save_key];
		}
		return default_value;
	}

	public static int get_int(string save_key, int default_value = 0)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_value;
		}
		if (SaveSystem.s_int_save_data.ContainsKey(save_key))
		{
			return SaveSystem.s_int_save_data[save_key];
		}
		return default_value;
	}

	/// <summary>
	/// Writes the saved world position into transform; a missing value falls back to
	/// default_transform's position, or to zero when there is none.
	/// </summary>
	public static void get_position(string save_key, ref Transform transform, Transform default_transform = null)
	{
		if (transform != null)
		{
			transform.position = SaveSystem.get_position(save_key, (default_transform != null) ? default_transform.position : Vector3.zero);
		}
	}

	public static Vector3 get_position(string save_key)
	{
		return SaveSystem.get_position(save_key, Vector3.zero);
	}

	public static Vector3 get_position(string save_key, Vector3 default_value)
	{
		// Position floats sit under the key plus "T" plus an axis letter: key "Gate" reads GateTX,
		// GateTY and GateTZ.
		return SaveSystem.get_vector3(save_key + "T", default_value);
	}

	public static void get_rotation(string save_key, ref Transform transform, Transform default_transform = null)
	{
		if (transform != null)
		{
			// Rotation is stored and restored as Euler angles, so the default is taken from
			// default_transform's rotation in the same form.
			transform.eulerAngles = SaveSystem.get_rotation(save_key, (default_transform != null) ? default_transform.rotation.eulerAngles : Vector3.zero);
		}
	}

	public static Vector3 get_rotation(string save_key)
	{
		return SaveSystem.get_rotation(save_key, Vector3.zero);
	}

	public static Vector3 get_rotation(string save_key, Vector3 default_value)
	{
		return SaveSystem.get_vector3(save_key + "R", default_value);
	}

	public static void get_scale(string save_key, ref Transform transform, Transform default_transform = null)
	{
		if (transform != null)
		{
			// Unlike position and rotation, a missing scale falls back to one rather than zero.
			transform.localScale = SaveSystem.get_scale(save_key, (default_transform != null) ? default_transform.localScale : Vector3.one);
		}
	}

	public static Vector3 get_scale(string save_key)
	{
		return SaveSystem.get_scale(save_key, Vector3.one);
	}

	public static Vector3 get_scale(string save_key, Vector3 default_value)
	{
		return SaveSystem.get_vector3(save_key + "S", default_value);
	}

	public static string get_string(string save_key, string default_value = "")
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_value;
		}
		string result = null;
		// set_string stores null as an empty string, so a stored value is never null and a key
		// saved with null reads back as "" rather than default_value.
		if (SaveSystem.s_string_save_data.TryGetValue(save_key, out result))
		{
			return result;
		}
		return default_value;
	}

	/// <summary>
	/// Each of the three parts falls back on its own, so a partly saved transform mixes saved and
	/// default values.
	/// </summary>
	public static void get_transform(string save_key, ref Transform transform, Transform default_transform = null)
	{
		SaveSystem.get_position(save_key, ref transform, default_transform);
		SaveSystem.get_rotation(save_key, ref transform, default_transform);
		SaveSystem.get_scale(save_key, ref transform, default_transform);
	}

	public static TimeSpan get_time_span(string save_key)
	{
		return SaveSystem.get_time_span(save_key, TimeHelper.DEFAULT_TIME_SPAN);
	}

	/// <summary>
	/// Reads the tick count set_time_span stored as a string; a missing key or text that is not a
	/// long returns default_time_span.
	/// </summary>
	public static TimeSpan get_time_span(string save_key, TimeSpan default_time_span)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return default_time_span;
		}
		string text = null;
		if (!SaveSystem.s_string_save_data.TryGetValue(save_key, out text))
		{
			return default_time_span;
		}
		long num = 0L;
		if (!long.TryParse(text, out num))
		{
			return default_time_span;
		}
		try
		{
			return TimeSpan.FromTicks(num);
		}
		catch (Exception)
		{
		}
		return default_time_span;
	}

	public static Vector3 get_vector3(string save_key)
	{
		return SaveSystem.get_vector3(save_key, Vector3.zero);
	}

	public static Vector3 get_vector3(string save_key, Vector3 default_value)
	{
		// Each axis falls back to its own default, so one missing float does not reset the other
		// two.
		return new Vector3(SaveSystem.get_float(save_key + "X", default_value.x), SaveSystem.get_float(save_key + "Y", default_value.y), SaveSystem.get_float(save_key + "Z", default_value.z));
	}

	/// <summary>
	/// For composite types every part must be present: a Vector3 needs all three axis keys and a
	/// Transform all nine floats. Other succeeds if the key is in any of the four maps.
	/// </summary>
	public static bool has_key(string save_key, SaveKeyType type = SaveKeyType.Other)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return false;
		}
		switch (type)
		{
		case SaveKeyType.Other:
			return SaveSystem.s_int_save_data.ContainsKey(save_key) || SaveSystem.s_float_save_data.ContainsKey(save_key) || SaveSystem.s_double_save_data.ContainsKey(save_key) || SaveSystem.s_string_save_data.ContainsKey(save_key);
		case SaveKeyType.BitArray:
		{
			// A bit array counts as present only with a positive length and every chunk the length
			// implies.
			int @int = SaveSystem.get_int(save_key + "len", 0);
			if (@int <= 0)
			{
				return false;
			}
			int num = Mathf.CeilToInt((float)@int * ONE_OVER_32f);
			for (int i = 0; i < num; i++)
			{
				if (!SaveSystem.has_key(save_key + i.ToString("00"), SaveKeyType.Other))
				{
					return false;
				}
			}
			return true;
		}
		case SaveKeyType.Vector3:
			return SaveSystem.has_key(save_key + "X", SaveKeyType.Other) && SaveSystem.has_key(save_key + "Y", SaveKeyType.Other) && SaveSystem.has_key(save_key + "Z", SaveKeyType.Other);
		case SaveKeyType.Transform:
			return SaveSystem.has_key(save_key, SaveKeyType.Position) && SaveSystem.has_key(save_key, SaveKeyType.Rotation) && SaveSystem.has_key(save_key, SaveKeyType.Scale);
		case SaveKeyType.Position:
			return SaveSystem.has_key(save_key + "T", SaveKeyType.Vector3);
		case SaveKeyType.Rotation:
			return SaveSystem.has_key(save_key + "R", SaveKeyType.Vector3);
		case SaveKeyType.Scale:
			return SaveSystem.has_key(save_key + "S", SaveKeyType.Vector3);
		default:
			return false;
		}
	}

	/// <summary>
	/// Read-modify-write through the getter and setter: a missing key starts at 0, so increment on
	/// an absent key with delta 5 stores 5. A sum that is NaN or infinite is dropped by set_double
	/// and leaves the old value.
	/// </summary>
	public static void increment_double(string save_key, double delta)
	{
		double num = SaveSystem.get_double(save_key, 0.0);
		num += delta;
		SaveSystem.set_double(save_key, num);
	}

	public static void increment_float(string save_key, float delta)
	{
		float num = SaveSystem.get_float(save_key, 0f);
		num += delta;
		SaveSystem.set_float(save_key, num);
	}

	public static void increment_int(string save_key, int delta)
	{
		int num = SaveSystem.get_int(save_key, 0);
		num += delta;
		SaveSystem.set_int(save_key, num);
	}

	/// <summary>
	/// Loads from bytes when given, else from the named file when it exists on disk, else starts
	/// with empty maps and counts that as success. The four maps are swapped in only on success, so
	/// a failed load keeps the current data and leaves IsLoadSuccessful false, which blocks saving.
	/// The finished event fires whatever the outcome, so listeners need to check IsLoadSuccessful.
	/// IsDataModified is not reset.
	/// </summary>
	public static void load_game_state(string filename, byte[] bytes = null)
	{
		if (SaveSystem.on_save_system_load_started_event != null)
		{
			SaveSystem.on_save_system_load_started_event();
		}
		Dictionary<string, int> dictionary = null;
		Dictionary<string, float> dictionary2 = null;
		Dictionary<string, double> dictionary3 = null;
		Dictionary<string, string> dictionary4 = null;
		if (bytes != null)
		{
			// The exporter fills the four local maps through the ref arguments; they stay null
			// unless it assigns them.
			SaveSystem.IsLoadSuccessful = SaveStateExporter.load_from_data(bytes, ref dictionary, ref dictionary2, ref dictionary3, ref dictionary4);
		}
		else if (SaveStateExporter.is_file_on_disk(filename))
		{
			SaveSystem.IsLoadSuccessful = SaveStateExporter.load_from_file(filename, ref dictionary, ref dictionary2, ref dictionary3, ref dictionary4);
		}
		else
		{
			// No file yet is treated as a fresh start with empty data rather than as a failure.
			SaveSystem.IsLoadSuccessful = true;
			dictionary = new Dictionary<string, int>(100);
			dictionary2 = new Dictionary<string, float>(100);
			dictionary3 = new Dictionary<string, double>(100);
			dictionary4 = new Dictionary<string, string>(100);
		}
		if (SaveSystem.IsLoadSuccessful)
		{
			SaveSystem.s_int_save_data = dictionary;
			SaveSystem.s_float_save_data = dictionary2;
			SaveSystem.s_double_save_data = dictionary3;
			SaveSystem.s_string_save_data = dictionary4;
		}
		if (SaveSystem.on_save_system_load_finished_event != null)
		{
			SaveSystem.on_save_system_load_finished_event();
		}
	}

	/// <summary>
	/// Same flow as load_game_state but reads an explicit path, with no fallback to empty maps when
	/// the file cannot be read.
	/// </summary>
	private static void load_seed(string seed_file_path)
	{
		if (SaveSystem.on_save_system_load_started_event != null)
		{
			SaveSystem.on_save_system_load_started_event();
		}
		Dictionary<string, int> dictionary = null;
		Dictionary<string, float> dictionary2 = null;
		Dictionary<string, double> dictionary3 = null;
		Dictionary<string, string> dictionary4 = null;
		SaveSystem.IsLoadSuccessful = SaveStateExporter.load_from_path(seed_file_path, ref dictionary, ref dictionary2, ref dictionary3, ref dictionary4);
		if (SaveSystem.IsLoadSuccessful)
		{
			SaveSystem.s_int_save_data = dictionary;
			SaveSystem.s_float_save_data = dictionary2;
			SaveSystem.s_double_save_data = dictionary3;
			SaveSystem.s_string_save_data = dictionary4;
		}
		if (SaveSystem.on_save_system_load_finished_event != null)
		{
			SaveSystem.on_save_system_load_finished_event();
		}
	}

	/// <summary>
	/// Moves an int from old_save_key to new_save_key and then removes the old key from all four
	/// maps. Nothing happens when the old key is absent. Example: old 3, new 7 with Addative stores
	/// 10 under the new key. A patch type this method does not handle returns without changing
	/// anything.
	/// </summary>
	public static void patch_int(string old_save_key, string new_save_key, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, SaveKeyType.Other))
		{
			return;
		}
		int value = 0;
		switch (patch_type)
		{
		case SavePatchType.CopyOld:
			value = SaveSystem.get_int(old_save_key, 0);
			break;
		case SavePatchType.Addative:
			value = SaveSystem.get_int(old_save_key, 0) + SaveSystem.get_int(new_save_key, 0);
			break;
		case SavePatchType.Max:
			value = Mathf.Max(SaveSystem.get_int(old_save_key, 0), SaveSystem.get_int(new_save_key, 0));
			break;
		case SavePatchType.Min:
			value = Mathf.Min(SaveSystem.get_int(old_save_key, 0), SaveSystem.get_int(new_save_key, 0));
			break;
		default:
			return;
		}
		SaveSystem.set_int(new_save_key, value);
		SaveSystem.delete_key(old_save_key, SaveKeyType.Other);
	}

	/// <summary>
	/// Same rules as patch_int for floats; Max and Min compare the old value with the new key's
	/// value, or 0 when it is missing.
	/// </summary>
	public static void patch_float(string old_save_key, string new_save_key, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, SaveKeyType.Other))
		{
			return;
		}
		float value = 0f;
		switch (patch_type)
		{
		case SavePatchType.CopyOld:
			value = SaveSystem.get_float(old_save_key, 0f);
			break;
		case SavePatchType.Addative:
			value = SaveSystem.get_float(old_save_key, 0f) + SaveSystem.get_float(new_save_key, 0f);
			break;
		case SavePatchType.Max:
			value = Mathf.Max(SaveSystem.get_float(old_save_key, 0f), SaveSystem.get_float(new_save_key, 0f));
			break;
		case SavePatchType.Min:
			value = Mathf.Min(SaveSystem.get_float(old_save_key, 0f), SaveSystem.get_float(new_save_key, 0f));
			break;
		default:
			return;
		}
		SaveSystem.set_float(new_save_key, value);
		SaveSystem.delete_key(old_save_key, SaveKeyType.Other);
	}

	/// <summary>
	/// Same rules as patch_int, using double values.
	/// </summary>
	public static void patch_double(string old_save_key, string new_save_key, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, SaveKeyType.Other))
		{
			return;
		}
		double value = 0.0;
		switch (patch_type)
		{
		case SavePatchType.CopyOld:
			value = SaveSystem.get_double(old_save_key, 0.0);
			break;
		case SavePatchType.Addative:
			value = SaveSystem.get_double(old_save_key, 0.0) + SaveSystem.get_double(new_save_key, 0.0);
			break;
		case SavePatchType.Max:
			value = Math.Max(SaveSystem.get_double(old_save_key, 0.0), SaveSystem.get_double(new_save_key, 0.0));
			break;
		case SavePatchType.Min:
			value = Math.Min(SaveSystem.get_double(old_save_key, 0.0), SaveSystem.get_double(new_save_key, 0.0));
			break;
		default:
			return;
		}
		SaveSystem.set_double(new_save_key, value);
		SaveSystem.delete_key(old_save_key, SaveKeyType.Other);
	}

	/// <summary>
	/// Bools combine with And or Or instead of the numeric modes. Example: old true and a missing
	/// new key under And give false, under Or give true.
	/// </summary>
	public static void patch_bool(string old_save_key, string new_save_key, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, SaveKeyType.Other))
		{
			return;
		}
		bool value = false;
		switch (patch_type)
		{
		case SavePatchType.CopyOld:
			value = SaveSystem.get_bool(old_save_key, false);
			break;
		case SavePatchType.And:
			value = SaveSystem.get_bool(old_save_key, false) & SaveSystem.get_bool(new_save_key, false);
			break;
		case SavePatchType.Or:
			value = SaveSystem.get_bool(old_save_key, false) | SaveSystem.get_bool(new_save_key, false);
			break;
		default:
			return;
		}
		SaveSystem.set_bool(new_save_key, value);
		SaveSystem.delete_key(old_save_key, SaveKeyType.Other);
	}

	/// <summary>
	/// Strings support only CopyOld; any other patch type leaves both keys unchanged.
	/// </summary>
	public static void patch_string(string old_save_key, string new_save_key, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, SaveKeyType.Other))
		{
			return;
		}
		if (patch_type != SavePatchType.CopyOld)
		{
			return;
		}
		string @string = SaveSystem.get_string(old_save_key, string.Empty);
		SaveSystem.set_string(new_save_key, @string);
		SaveSystem.delete_key(old_save_key, SaveKeyType.Other);
	}

	/// <summary>
	/// Checks the old key with save_key_type, so a composite key must have all its parts, then
	/// dispatches on T. Int, float, double and bool go to their patch methods; string, DateTime and
	/// Vector3 are copied here and the old key is deleted with save_key_type. Any other T changes
	/// nothing.
	/// </summary>
	public static void patch_key<T>(string old_save_key, string new_save_key, SaveKeyType save_key_type = SaveKeyType.Other, SavePatchType patch_type = SavePatchType.CopyOld)
	{
		if (!SaveSystem.has_key(old_save_key, save_key_type))
		{
			return;
		}
		if (typeof(T) == typeof(int))
		{
			SaveSystem.patch_int(old_save_key, new_save_key, patch_type);
		}
		else if (typeof(T) == typeof(float))
		{
			SaveSystem.patch_float(old_save_key, new_save_key, patch_type);
		}
		else if (typeof(T) == typeof(double))
		{
			SaveSystem.patch_double(old_save_key, new_save_key, patch_type);
		}
		else if (typeof(T) == typeof(bool))
		{
			SaveSystem.patch_bool(old_save_key, new_save_key, patch_type);
		}
		else if (typeof(T) == typeof(string))
		{
			string @string = SaveSystem.get_string(old_save_key, string.Empty);
			SaveSystem.set_string(new_save_key, @string);
			SaveSystem.delete_key(old_save_key, save_key_type);
		}
		else if (typeof(T) == typeof(DateTime))
		{
			DateTime date = SaveSystem.get_date(old_save_key);
			SaveSystem.set_date(new_save_key, date);
			SaveSystem.delete_key(old_save_key, save_key_type);
		}
		else if (typeof(T) == typeof(Vector3))
		{
			Vector3 vector = SaveSystem.get_vector3(old_save_key);
			SaveSystem.set_vector3(new_save_key, vector);
			SaveSystem.delete_key(old_save_key, save_key_type);
		}
	}

	/// <summary>
	/// Returns null without writing when the filename is empty, when nothing has changed since the
	/// last successful save, or when the last load failed. Otherwise the exporter gets all four
	/// maps and its result is returned.
	/// </summary>
	public static byte[] save_game_state(string filename = "ZooSave")
	{
		if (string.IsNullOrEmpty(filename))
		{
			return null;
		}
		if (!SaveSystem.IsDataModified)
		{
			return null;
		}
		if (!SaveSystem.IsLoadSuccessful)
		{
			return null;
		}
		byte[] array = SaveStateExporter.save_to_file(filename, SaveSystem.s_int_save_data, SaveSystem.s_float_save_data, SaveSystem.s_double_save_data, SaveSystem.s_string_save_data);
		if (array != null)
		{
			// The flag is cleared only when the exporter returns data, so a failed write is tried
			// again on the next call.
			SaveSystem.IsDataModified = false;
		}
		return array;
	}

	/// <summary>
	/// Stores the length under the prefix plus "len", then packs 32 bits per int under a two-digit
	/// chunk index. Example: 40 bits under "seen" store seenlen 40, seen00 with bits 0 to 31, and
	/// seen01 with bits 32 to 39 in its low 8 bits.
	/// </summary>
	public static void set_bit_array(string save_key_prefix, BitArray bit_array)
	{
		if (string.IsNullOrEmpty(save_key_prefix))
		{
			return;
		}
		SaveSystem.set_int(save_key_prefix + "len", bit_array.Length);
		int num = Mathf.CeilToInt((float)bit_array.Length * ONE_OVER_32f);
		for (int i = 0; i < num; i++)
		{
			int num2 = 0;
			for (int j = 0; j < 32; j++)
			{
				if (i * 32 + j >= bit_array.Count)
				{
					break;
				}
				// Setting bit 31 makes the chunk negative; get_bit_array's shift and mask still
				// read every bit back unchanged.
				num2 |= (bit_array[i * 32 + j] ? 1 : 0) << j;
			}
			SaveSystem.set_int(save_key_prefix + i.ToString("00"), num2);
		}
	}

	/// <summary>
	/// Bools are stored as 1 or 0 in the int map, read back by get_bool.
	/// </summary>
	public static void set_bool(string save_key, bool save_value)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		if (save_value)
		{
			SaveSystem.set_int(save_key, 1);
		}
		else
		{
			SaveSystem.set_int(save_key, 0);
		}
	}

	/// <summary>
	/// ToBinary keeps the DateTime's Kind along with its ticks; the long is stored as a decimal
	/// string in the string map.
	/// </summary>
	public static void set_date(string key, DateTime date)
	{
		SaveSystem.set_string(key, date.ToBinary().ToString());
	}

	/// <summary>
	/// NaN and infinite values are dropped silently. Writing the value already stored returns
	/// early, so it neither changes the map nor sets IsDataModified.
	/// </summary>
	public static void set_double(string save_key, double save_value)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		if (double.IsNaN(save_value))
		{
			return;
		}
		if (double.IsInfinity(save_value))
		{
			return;
		}
		double num = 0.0;
		if (SaveSystem.s_double_save_data.TryGetValue(save_key, out num) && num == save_value)
		{
			return;
		}
		SaveSystem.s_double_save_data[save_key] = save_value;
		SaveSystem.IsDataModified = true;
	}

	public static void set_enum<TEnum>(string key, TEnum value) where TEnum : struct
	{
		// The value unboxes to int only when the enum's underlying type is int.
		int num = (int)((object)value);
		SaveSystem.set_int(key, num);
	}

	/// <summary>
	/// Same rules as set_double: NaN and infinity are ignored, and an unchanged value does not set
	/// IsDataModified.
	/// </summary>
	public static void set_float(string save_key, float save_value)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		if (float.IsNaN(save_value))
		{
			return;
		}
		if (float.IsInfinity(save_value))
		{
			return;
		}
		float num = 0f;
		if (SaveSystem.s_float_save_data.TryGetValue(save_key, out num) && num == save_value)
		{
			return;
		}
		SaveSystem.s_float_save_data[save_key] = save_value;
		SaveSystem.IsDataModified = true;
	}

	/// <summary>
	/// Only a real change sets IsDataModified, so calling this every frame with the same value does
	/// not cause saves.
	/// </summary>
	public static void set_int(string save_key, int save_value)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		int num = 0;
		if (SaveSystem.s_int_save_data.TryGetValue(save_key, out num) && num == save_value)
		{
			return;
		}
		SaveSystem.s_int_save_data[save_key] = save_value;
		SaveSystem.IsDataModified = true;
	}

	/// <summary>
	/// Saves the world position, not the local one, under the key plus "T".
	/// </summary>
	public static void set_position(string save_key, Transform transform)
	{
		if (transform != null)
		{
			SaveSystem.set_position(save_key, transform.position);
		}
	}

	public static void set_position(string save_key, Vector3 position)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		SaveSystem.set_vector3(save_key + "T", position);
	}

	public static void set_rotation(string save_key, Transform transform)
	{
		if (transform == null || string.IsNullOrEmpty(save_key))
		{
			return;
		}
		// The rotation is stored as Euler angles under the key plus "R".
		SaveSystem.set_rotation(save_key, transform.rotation.eulerAngles);
	}

	public static void set_rotation(string save_key, Vector3 rotation)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		SaveSystem.set_vector3(save_key + "R", rotation);
	}

	public static void set_scale(string save_key, Transform transform)
	{
		if (transform == null || string.IsNullOrEmpty(save_key))
		{
			return;
		}
		// The local scale is stored under the key plus "S".
		SaveSystem.set_scale(save_key, transform.localScale);
	}

	public static void set_scale(string save_key, Vector3 scale)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		SaveSystem.set_vector3(save_key + "S", scale);
	}

	public static void set_string(string save_key, string save_value)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		// Null is stored as an empty string, so a stored string is never null.
		if (save_value == null)
		{
			save_value = string.Empty;
		}
		string text = string.Empty;
		if (SaveSystem.s_string_save_data.TryGetValue(save_key, out text) && text == save_value)
		{
			return;
		}
		SaveSystem.s_string_save_data[save_key] = save_value;
		SaveSystem.IsDataModified = true;
	}

	public static void set_time_span(string key, TimeSpan time_span)
	{
		// Stores the tick count as a decimal string, read back by get_time_span.
		SaveSystem.set_string(key, time_span.Ticks.ToString());
	}

	/// <summary>
	/// Writes nine float keys, three each for position, rotation and scale.
	/// </summary>
	public static void set_transform(string save_key, Transform transform)
	{
		if (transform == null || string.IsNullOrEmpty(save_key))
		{
			return;
		}
		SaveSystem.set_position(save_key, transform);
		SaveSystem.set_rotation(save_key, transform);
		SaveSystem.set_scale(save_key, transform);
	}

	/// <summary>
	/// Each axis is set on its own, so a NaN or infinite axis is skipped while the other two are
	/// still written.
	/// </summary>
	public static void set_vector3(string save_key, Vector3 vector)
	{
		if (string.IsNullOrEmpty(save_key))
		{
			return;
		}
		SaveSystem.set_float(save_key + "X", vector.x);
		SaveSystem.set_float(save_key + "Y", vector.y);
		SaveSystem.set_float(save_key + "Z", vector.z);
	}

	private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

	public const string SAVE_FILE_NAME_DEFAULT = "ZooSave";

	public const string SAVE_FILE_NAME_SEED = "ZooSeed";

	/// <summary>
	/// The four maps are the whole saved state and every typed accessor ends in one of them. A
	/// successful load replaces them outright, so a reference kept across a load points at the old
	/// map.
	/// </summary>
	private static Dictionary<string, int> s_int_save_data;

	private static Dictionary<string, float> s_float_save_data;

	private static Dictionary<string, double> s_double_save_data;

	private static Dictionary<string, string> s_string_save_data;

	private const string BIT_ARRAY_SAVE_KEY_SUFFIX = "len";

	private const string POSITION_SAVE_KEY_SUFFIX = "T";

	private const string ROTATION_SAVE_KEY_SUFFIX = "R";

	private const string SCALE_SAVE_KEY_SUFFIX = "S";

	private const string VECTOR3_X_SAVE_KEY_SUFFIX = "X";

	private const string VECTOR3_Y_SAVE_KEY_SUFFIX = "Y";

	private const string VECTOR3_Z_SAVE_KEY_SUFFIX = "Z";

	/// <summary>
	/// Multiplying a bit count by this and rounding up gives the number of 32-bit chunks: 40 bits
	/// give 1.25, which rounds up to 2.
	/// </summary>
	private const float ONE_OVER_32f = 0.03125f;
}
