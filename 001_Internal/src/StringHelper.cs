using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Builds the texts shown to the player (amounts, currencies, timers, percents) and the texts
/// sent to metrics, and splits the list values of the AB variables.
/// Numbers below a million are written in full. Larger ones are shortened with a suffix (1.5M,
/// 2.25B, ...) or, in the scientific number format or past the last suffix, written as a
/// mantissa and a power of ten (1.23456e15). Decimals past the precision are cut, not rounded:
/// 1234.5678 with precision 3 gives 1234.567; a negative precision keeps every decimal.
/// </summary>
public static class StringHelper
{
	#region Constants
	private const double ABBREVIATION_MIN = 1000000d;
	private const int PRECISION_MAX = 10;
	private const char LIST_SEPARATOR = '|';
	private static readonly string[] SUFFIXES = { "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };
	#endregion

	private static NumberFormat s_number_format = NumberFormat.Default;

	public static void set_number_format(NumberFormat number_format)
	{
		s_number_format = number_format;
	}

	#region Numbers
	public static string to_string(this double value, int precision = 2, bool trim_zeros = true)
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		precision = Mathf.Min(precision, PRECISION_MAX);
		string sign = (value < 0d) ? "-" : string.Empty;
		double abs = Math.Abs(value);

		if (abs < ABBREVIATION_MIN)
		{
			return sign + format_decimal(abs, precision, trim_zeros);
		}

		int exponent = (int)Math.Floor(Math.Log10(abs));
		int suffix_index = (exponent / 3) - 2;

		if (s_number_format == NumberFormat.Scientific || suffix_index >= SUFFIXES.Length)
		{
			double mantissa = abs / Math.Pow(10d, exponent);
			if (mantissa >= 10d)
			{
				mantissa /= 10d;
				exponent++;
			}
			return sign + format_decimal(mantissa, precision, trim_zeros) + "e" + exponent.ToString(CultureInfo.InvariantCulture);
		}

		double scaled = abs / Math.Pow(1000d, suffix_index + 2);
		return sign + format_decimal(scaled, precision, trim_zeros) + SUFFIXES[suffix_index];
	}

	public static string to_string(DateTime date)
	{
		return TimeHelper.to_short_long_string(date);
	}

	/// <summary>
	/// A number for metrics: rounded to two decimals and written the same on every device.
	/// </summary>
	public static string to_metric(double value)
	{
		return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
	}

	public static string to_hex(this int value)
	{
		return value.ToString("X", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A 0-1 fraction as a percent, e.g. 0.255 gives 25.5%. The sign is -1 for a minus, 0 for
	/// none, 1 for a plus.
	/// </summary>
	public static string build_percent(this double percent, int sign = 0)
	{
		return build_sign(sign) + to_string((sign != 0) ? Math.Abs(percent) * 100d : percent * 100d, 2, true) + "%";
	}

	public static string build_progress(double current, double total)
	{
		return to_string(current) + "/" + to_string(total);
	}
	#endregion

	#region Timers
	/// <summary>
	/// Whole seconds as hours, minutes and seconds (00:00:00); the hours run past 24.
	/// </summary>
	public static string build_timer(this double seconds)
	{
		seconds = Math.Floor(MathHelperZoo.clamp(seconds, 0d, int.MaxValue));
		return DateTimeUtilities.get_formatted_time_span(TimeSpan.FromSeconds(seconds));
	}

	/// <summary>
	/// Rebuilds the cached text only when the whole second changes. Returns whether it changed.
	/// </summary>
	public static bool build_timer(double seconds, ref int cached_seconds, ref string cached_text)
	{
		int whole_seconds = (int)Math.Floor(MathHelperZoo.clamp(seconds, 0d, int.MaxValue));
		if (whole_seconds == cached_seconds && cached_text != null)
		{
			return false;
		}

		cached_seconds = whole_seconds;
		cached_text = build_timer((double)whole_seconds);
		return true;
	}
	#endregion

	#region Currencies
	/// <summary>
	/// The display name of the currency, singular for an amount of exactly one.
	/// </summary>
	public static string build_plurality(CurrencyType currency_type, double amount)
	{
		Dictionary<CurrencyType, string> names = (amount == 1d) ? StringCache.DISPLAY_NAMES_CURRENCY_TYPE : StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL;

		string name;
		if (names == null || !names.TryGetValue(currency_type, out name))
		{
			return string.Empty;
		}
		return name;
	}

	/// <summary>
	/// An amount and the currency name, e.g. "+1.5M Coins". The sign is -1 for a minus, 0 for
	/// none, 1 for a plus.
	/// </summary>
	public static string build_string(CurrencyType currency_type, double amount, int sign = 0, int precision = 2, bool trim_zeros = true)
	{
		string number = build_sign(sign) + to_string((sign != 0) ? Math.Abs(amount) : amount, precision, trim_zeros);
		string name = build_plurality(currency_type, amount);

		return string.IsNullOrEmpty(name) ? number : (number + " " + name);
	}

	public static string build_string(this CurrencyDelta currency_delta, int sign = 0, int precision = 2, bool trim_zeros = true)
	{
		if (currency_delta == null)
		{
			return string.Empty;
		}
		return build_string(currency_delta.CurrencyType, currency_delta.Amount, sign, precision, trim_zeros);
	}

	/// <summary>
	/// The amount a standard product gives, in the soft currency of the lineage where the product
	/// gives soft currency. Empty for a product without a currency.
	/// </summary>
	public static string build_string(ProductStandard product, LineageType lineage_type)
	{
		if (product == null || product.CurrencyType == CurrencyType.Invalid)
		{
			return string.Empty;
		}

		CurrencyType currency_type = EnumHelper.is_currency_soft(product.CurrencyType) ? EnumHelper.get_currency_type_soft(lineage_type) : product.CurrencyType;
		return build_string(currency_type, product.Amount);
	}

	/// <summary>
	/// The tier and sub tier of a league, e.g. "Gold 2".
	/// </summary>
	public static string build_string(TournamentLeauge tournament_league)
	{
		if (tournament_league == null)
		{
			return string.Empty;
		}

		string tier;
		string sub_tier;
		StringCache.DISPLAY_NAMES_TIER_TYPE.TryGetValue(tournament_league.TierType, out tier);
		StringCache.DISPLAY_NAMES_SUB_TIER.TryGetValue(tournament_league.SubTier, out sub_tier);
		return (tier + " " + sub_tier).Trim();
	}

	/// <summary>
	/// The text of a bonus flyoff: the signed amount in the PHRASE_BONUS_X phrase where the
	/// localization has it, else the signed amount alone.
	/// </summary>
	public static string build_bonus_string(CurrencyType currency_type, double amount)
	{
		string text = build_string(currency_type, amount, 1);
		return Localization.Exists("PHRASE_BONUS_X") ? Localization.Format("PHRASE_BONUS_X", text) : text;
	}

	/// <summary>
	/// The text of the candy flyoff for a source that has one (a PHRASE_CANDY_SOURCE_ key), else
	/// empty.
	/// </summary>
	public static string get_candy_flyoff_text(CandySource candy_source)
	{
		string name;
		if (EnumCache.CANDY_SOURCE == null || !EnumCache.CANDY_SOURCE.TryGetValue(candy_source, out name))
		{
			return string.Empty;
		}

		string key = "PHRASE_CANDY_SOURCE_" + name.ToUpperInvariant();
		return Localization.Exists(key) ? Localization.Get(key) : string.Empty;
	}
	#endregion

	#region Localization
	/// <summary>
	/// A key made for a lineage, e.g. KEY and Earth give KEY_EARTH.
	/// </summary>
	public static string build_key(string key, LineageType lineage_type)
	{
		return key + "_" + EnumCache.LINEAGE_TYPE[lineage_type].ToUpperInvariant();
	}

	public static string get_error_locked(int player_level_requirement)
	{
		return Localization.Format("ERROR_LEVEL_LOCKED", player_level_requirement);
	}

	public static string build_player_level_requirement(int player_level_requirement)
	{
		return Localization.Format("PHRASE_UNLOCKS_AT_LEVEL_X", player_level_requirement);
	}

	/// <summary>
	/// The version and the build revision of the app, e.g. 1.4.2210.
	/// </summary>
	public static string build_version_number()
	{
		AppInfo app_info = AppInfo.Instance;
		if (app_info == null)
		{
			return Application.version;
		}
		return string.Format("{0}.{1}{2}", app_info.VersionString, app_info.Revision, app_info.BuildSuffix);
	}
	#endregion

	#region Text
	/// <summary>
	/// True when the text holds every term. Empty terms are skipped.
	/// </summary>
	public static bool contains_all(string text, IList<string> terms)
	{
		if (terms == null)
		{
			return true;
		}
		if (text == null)
		{
			return false;
		}

		for (int i = 0; i < terms.Count; i++)
		{
			if (!string.IsNullOrEmpty(terms[i]) && !text.Contains(terms[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static string remove(string text, string target)
	{
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(target))
		{
			return text;
		}
		return text.Replace(target, string.Empty);
	}

	public static string remove_whitespace(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				sb.Append(text[i]);
			}
		}
		return sb.ToString();
	}
	#endregion

	#region Lists
	/// <summary>
	/// The entries of a separated list, trimmed; empty entries are left out.
	/// </summary>
	public static string[] split_list(string text, char separator = LIST_SEPARATOR)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new string[0];
		}

		string[] entries = text.Split(separator);
		List<string> result = new List<string>(entries.Length);
		for (int i = 0; i < entries.Length; i++)
		{
			string entry = entries[i].Trim();
			if (entry.Length > 0)
			{
				result.Add(entry);
			}
		}
		return result.ToArray();
	}

	public static string[] split_list(ABVariable<string> abv, char separator = LIST_SEPARATOR)
	{
		return split_list((abv == null) ? null : abv.Value, separator);
	}

	/// <summary>
	/// The fields of one list entry, empty fields included, so the field count stays fixed.
	/// </summary>
	public static string[] split_list_element(string text, char separator)
	{
		if (text == null)
		{
			return new string[0];
		}
		return text.Split(separator);
	}

	/// <summary>
	/// The entries that read as whole numbers; others are left out.
	/// </summary>
	public static List<int> parse_ints(ABVariable<string> abv)
	{
		string[] entries = split_list(abv);
		List<int> result = new List<int>(entries.Length);
		for (int i = 0; i < entries.Length; i++)
		{
			int value;
			if (int.TryParse(entries[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}

	public static List<double> parse_doubles(this ABVariable<string> abv)
	{
		string[] entries = split_list(abv);
		List<double> result = new List<double>(entries.Length);
		for (int i = 0; i < entries.Length; i++)
		{
			double value;
			if (double.TryParse(entries[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}

	/// <summary>
	/// The entries that name a value of TEnum (any case); others are left out.
	/// </summary>
	public static List<TEnum> parse_enums<TEnum>(ABVariable<string> abv) where TEnum : struct
	{
		string[] entries = split_list(abv);
		List<TEnum> result = new List<TEnum>(entries.Length);
		for (int i = 0; i < entries.Length; i++)
		{
			TEnum value;
			if (Enum.TryParse<TEnum>(entries[i], true, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}
	#endregion

	#region Private Methods
	private static string build_sign(int sign)
	{
		return (sign > 0) ? "+" : ((sign < 0) ? "-" : string.Empty);
	}

	/// <summary>
	/// Cuts the value to the precision; trims the zeros left at the end when asked. A negative
	/// precision keeps the value as it is.
	/// </summary>
	private static string format_decimal(double value, int precision, bool trim_zeros)
	{
		if (precision < 0)
		{
			return value.ToString("0.##########", CultureInfo.InvariantCulture);
		}

		double factor = Math.Pow(10d, precision);
		// The small step keeps a value such as 0.29 (0.28999... in binary) from being cut to 0.28.
		double cut = Math.Floor((value * factor) + 1e-6) / factor;

		string text = cut.ToString("F" + precision.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		if (trim_zeros && precision > 0)
		{
			text = text.TrimEnd('0').TrimEnd('.');
		}
		return text;
	}
	#endregion
}
