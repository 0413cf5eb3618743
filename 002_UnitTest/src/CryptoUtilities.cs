using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The hashing and encryption the library needs: RC4 for save data and receipts, MD5 digests as
/// lowercase hex, MD5-based crypt(3) keys ("$1$salt$hash") for server messages, hex helpers,
/// random bytes and RSA key handling.
/// </summary>
public static class CryptoUtilities
{
	private const string CRYPT_MD5_MAGIC = "$1$";
	private const int CRYPT_SALT_LENGTH = 8;
	private const string CRYPT_ALPHABET = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

	#region RC4

	/// <summary>
	/// Encrypts the UTF-8 bytes of the text and returns them as Base64.
	/// </summary>
	public static string gc_rc4_encrypt(string key, string data)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
		rc4(bytes, key);
		return Convert.ToBase64String(bytes);
	}

	/// <summary>
	/// Reverses gc_rc4_encrypt: Base64 text in, the original text out. Throws FormatException for
	/// text that is not Base64.
	/// </summary>
	public static string gc_rc4_decrypt(string key, string data)
	{
		byte[] bytes = Convert.FromBase64String(data ?? string.Empty);
		rc4(bytes, key);
		return Encoding.UTF8.GetString(bytes);
	}

	/// <summary>
	/// Encrypts the bytes in place. Returns false, leaving them as they were, for null data or an
	/// empty key.
	/// </summary>
	public static bool gc_rc4_byte_encrypt(byte[] data, string key)
	{
		if (data == null || string.IsNullOrEmpty(key))
		{
			return false;
		}

		rc4(data, key);
		return true;
	}

	/// <summary>
	/// RC4 is its own inverse, so this is the same pass as gc_rc4_byte_encrypt.
	/// </summary>
	public static bool gc_rc4_byte_decrypt(byte[] data, string key)
	{
		return gc_rc4_byte_encrypt(data, key);
	}

	private static void rc4(byte[] data, string key)
	{
		byte[] key_bytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
		if (key_bytes.Length == 0)
		{
			throw new ArgumentException("CryptoUtilities: the RC4 key is empty");
		}

		byte[] state = new byte[256];
		for (int i = 0; i < 256; ++i)
		{
			state[i] = (byte)i;
		}

		for (int i = 0, j = 0; i < 256; ++i)
		{
			j = (j + state[i] + key_bytes[i % key_bytes.Length]) & 0xff;
			byte swap = state[i];
			state[i] = state[j];
			state[j] = swap;
		}

		for (int n = 0, i = 0, j = 0; n < data.Length; ++n)
		{
			i = (i + 1) & 0xff;
			j = (j + state[i]) & 0xff;
			byte swap = state[i];
			state[i] = state[j];
			state[j] = swap;
			data[n] ^= state[(state[i] + state[j]) & 0xff];
		}
	}

	#endregion
	#region Hashes

	/// <summary>
	/// MD5 of the UTF-8 bytes of the text, as lowercase hex.
	/// </summary>
	public static string gc_md5(string data)
	{
		return md5_hash(Encoding.UTF8.GetBytes(data ?? string.Empty));
	}

	/// <summary>
	/// MD5 of the bytes, as lowercase hex.
	/// </summary>
	public static string md5_hash(byte[] data)
	{
		using (MD5 md5 = MD5.Create())
		{
			return hexify_bytes(md5.ComputeHash(data ?? new byte[0]));
		}
	}

	/// <summary>
	/// A new random salt for gc_hash_crypt, e.g. "$1$Xa9./bQz".
	/// </summary>
	public static string generate_crypt_salt()
	{
		byte[] random = get_random_bytes(CRYPT_SALT_LENGTH);
		StringBuilder salt = new StringBuilder(CRYPT_MD5_MAGIC);
		for (int i = 0; i < CRYPT_SALT_LENGTH; ++i)
		{
			salt.Append(CRYPT_ALPHABET[random[i] & 0x3f]);
		}
		return salt.ToString();
	}

	/// <summary>
	/// The MD5-based crypt(3) of the keys joined in order, as "$1$salt$hash". The salt may be a
	/// whole earlier result, whose salt part is then used, so crypt(keys, result) == result checks
	/// a key.
	/// </summary>
	public static string gc_hash_crypt(string salt, string[] keys)
	{
		return md5_crypt(string.Concat(keys ?? new string[0]), salt ?? string.Empty);
	}

	private static string md5_crypt(string password, string salt_setting)
	{
		// The salt is what follows the magic, up to the next '$', at most 8 characters.
		string salt = salt_setting.StartsWith(CRYPT_MD5_MAGIC, StringComparison.Ordinal) ? salt_setting.Substring(CRYPT_MD5_MAGIC.Length) : salt_setting;
		int dollar_index = salt.IndexOf('$');
		if (dollar_index >= 0)
		{
			salt = salt.Substring(0, dollar_index);
		}
		if (salt.Length > CRYPT_SALT_LENGTH)
		{
			salt = salt.Substring(0, CRYPT_SALT_LENGTH);
		}

		byte[] pw = Encoding.UTF8.GetBytes(password);
		byte[] salt_bytes = Encoding.UTF8.GetBytes(salt);
		byte[] magic = Encoding.ASCII.GetBytes(CRYPT_MD5_MAGIC);

		byte[] alternate = md5(pw, salt_bytes, pw);

		System.Collections.Generic.List<byte> context = new System.Collections.Generic.List<byte>();
		context.AddRange(pw);
		context.AddRange(magic);
		context.AddRange(salt_bytes);
		for (int remaining = pw.Length; remaining > 0; remaining -= 16)
		{
			for (int i = 0; i < Math.Min(16, remaining); ++i)
			{
				context.Add(alternate[i]);
			}
		}
		for (int bits = pw.Length; bits != 0; bits >>= 1)
		{
			context.Add((bits & 1) != 0 ? (byte)0 : (pw.Length > 0 ? pw[0] : (byte)0));
		}
		byte[] final = md5(context.ToArray());

		for (int round = 0; round < 1000; ++round)
		{
			byte[] first = (round & 1) != 0 ? pw : final;
			byte[] middle_salt = (round % 3) != 0 ? salt_bytes : new byte[0];
			byte[] middle_pw = (round % 7) != 0 ? pw : new byte[0];
			byte[] last = (round & 1) != 0 ? final : pw;
			final = md5(first, middle_salt, middle_pw, last);
		}

		StringBuilder result = new StringBuilder(CRYPT_MD5_MAGIC);
		result.Append(salt);
		result.Append('$');
		append_crypt_base64(result, (final[0] << 16) | (final[6] << 8) | final[12], 4);
		append_crypt_base64(result, (final[1] << 16) | (final[7] << 8) | final[13], 4);
		append_crypt_base64(result, (final[2] << 16) | (final[8] << 8) | final[14], 4);
		append_crypt_base64(result, (final[3] << 16) | (final[9] << 8) | final[15], 4);
		append_crypt_base64(result, (final[4] << 16) | (final[10] << 8) | final[5], 4);
		append_crypt_base64(result, final[11], 2);
		return result.ToString();
	}

	private static byte[] md5(params byte[][] parts)
	{
		using (IncrementalHash hash = IncrementalHash.CreateHash(HashAlgorithmName.MD5))
		{
			foreach (byte[] part in parts)
			{
				hash.AppendData(part);
			}
			return hash.GetHashAndReset();
		}
	}

	private static void append_crypt_base64(StringBuilder builder, int value, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			builder.Append(CRYPT_ALPHABET[value & 0x3f]);
			value >>= 6;
		}
	}

	#endregion
	#region Hex and random bytes

	/// <summary>
	/// Lowercase hex, two digits a byte, e.g. "0b0c"; with trailing_commas each pair is followed by
	/// a comma, e.g. "0b,0c,".
	/// </summary>
	public static string hexify_bytes(byte[] bytes, bool trailing_commas = false)
	{
		if (bytes == null)
		{
			return string.Empty;
		}

		StringBuilder builder = new StringBuilder(bytes.Length * (trailing_commas ? 3 : 2));
		foreach (byte b in bytes)
		{
			builder.Append(b.ToString("x2"));
			if (trailing_commas)
			{
				builder.Append(',');
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Reverses hexify_bytes (without commas); either case of digit is read.
	/// </summary>
	public static byte[] dehexify_string(string hex)
	{
		return Convert.FromHexString(hex ?? string.Empty);
	}

	public static byte[] get_random_bytes(int count)
	{
		return RandomNumberGenerator.GetBytes(count);
	}

	#endregion
	#region RSA

	public static RSACryptoServiceProvider create_rsa_keypair(int key_size_bits)
	{
		return new RSACryptoServiceProvider(key_size_bits);
	}

	/// <summary>
	/// Returns null when either part is not Base64 or does not make a key.
	/// </summary>
	public static RSACryptoServiceProvider create_rsa_from_public_key(string base64_modulus, string base64_exponent)
	{
		try
		{
			RSAParameters parameters = new RSAParameters();
			parameters.Modulus = Convert.FromBase64String(base64_modulus);
			parameters.Exponent = Convert.FromBase64String(base64_exponent);

			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportParameters(parameters);
			return rsa;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Returns null for a missing key, or when the private part is asked for and the key has none.
	/// </summary>
	public static RSAParameters? export_rsa_key_to_parameters(RSACryptoServiceProvider rsa, bool include_private_parameters)
	{
		if (rsa == null)
		{
			return null;
		}

		try
		{
			return rsa.ExportParameters(include_private_parameters);
		}
		catch (CryptographicException)
		{
			return null;
		}
	}

	#endregion
}
