using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The hashing and encryption the library needs: RC4 for save data and receipts, MD5 digests as
/// lowercase hex, traditional DES-based crypt(3) keys (13 characters) for server messages, hex helpers,
/// random bytes and RSA key handling.
/// </summary>
public static class CryptoUtilities
{
	private const int CRYPT_SALT_LENGTH = 2;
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
	/// A new random salt for gc_hash_crypt: two characters of the crypt alphabet, e.g. "Xa".
	/// </summary>
	public static string generate_crypt_salt()
	{
		byte[] random = get_random_bytes(CRYPT_SALT_LENGTH);
		StringBuilder salt = new StringBuilder(CRYPT_SALT_LENGTH);
		for (int i = 0; i < CRYPT_SALT_LENGTH; ++i)
		{
			salt.Append(CRYPT_ALPHABET[random[i] & 0x3f]);
		}
		return salt.ToString();
	}

	/// <summary>
	/// The traditional DES-based crypt(3) of the keys joined in order: 13 characters, the 2-character
	/// salt and 11 of hash. Only the first 8 characters of the joined keys count. The salt may be a
	/// whole earlier result, whose first 2 characters are then used, so crypt(result, keys) == result
	/// checks a key.
	/// </summary>
	public static string gc_hash_crypt(string salt, string[] keys)
	{
		return des_crypt(string.Concat(keys ?? new string[0]), salt ?? string.Empty);
	}

	private static readonly int[] DES_IP = {
		58, 50, 42, 34, 26, 18, 10, 2, 60, 52, 44, 36, 28, 20, 12, 4,
		62, 54, 46, 38, 30, 22, 14, 6, 64, 56, 48, 40, 32, 24, 16, 8,
		57, 49, 41, 33, 25, 17, 9, 1, 59, 51, 43, 35, 27, 19, 11, 3,
		61, 53, 45, 37, 29, 21, 13, 5, 63, 55, 47, 39, 31, 23, 15, 7 };

	private static readonly int[] DES_FP = {
		40, 8, 48, 16, 56, 24, 64, 32, 39, 7, 47, 15, 55, 23, 63, 31,
		38, 6, 46, 14, 54, 22, 62, 30, 37, 5, 45, 13, 53, 21, 61, 29,
		36, 4, 44, 12, 52, 20, 60, 28, 35, 3, 43, 11, 51, 19, 59, 27,
		34, 2, 42, 10, 50, 18, 58, 26, 33, 1, 41, 9, 49, 17, 57, 25 };

	private static readonly int[] DES_PC1 = {
		57, 49, 41, 33, 25, 17, 9, 1, 58, 50, 42, 34, 26, 18,
		10, 2, 59, 51, 43, 35, 27, 19, 11, 3, 60, 52, 44, 36,
		63, 55, 47, 39, 31, 23, 15, 7, 62, 54, 46, 38, 30, 22,
		14, 6, 61, 53, 45, 37, 29, 21, 13, 5, 28, 20, 12, 4 };

	private static readonly int[] DES_PC2 = {
		14, 17, 11, 24, 1, 5, 3, 28, 15, 6, 21, 10,
		23, 19, 12, 4, 26, 8, 16, 7, 27, 20, 13, 2,
		41, 52, 31, 37, 47, 55, 30, 40, 51, 45, 33, 48,
		44, 49, 39, 56, 34, 53, 46, 42, 50, 36, 29, 32 };

	private static readonly int[] DES_SHIFTS = { 1, 1, 2, 2, 2, 2, 2, 2, 1, 2, 2, 2, 2, 2, 2, 1 };

	private static readonly int[] DES_E = {
		32, 1, 2, 3, 4, 5, 4, 5, 6, 7, 8, 9,
		8, 9, 10, 11, 12, 13, 12, 13, 14, 15, 16, 17,
		16, 17, 18, 19, 20, 21, 20, 21, 22, 23, 24, 25,
		24, 25, 26, 27, 28, 29, 28, 29, 30, 31, 32, 1 };

	private static readonly int[] DES_P = {
		16, 7, 20, 21, 29, 12, 28, 17, 1, 15, 23, 26, 5, 18, 31, 10,
		2, 8, 24, 14, 32, 27, 3, 9, 19, 13, 30, 6, 22, 11, 4, 25 };

	private static readonly int[,] DES_S = {
		{ 14, 4, 13, 1, 2, 15, 11, 8, 3, 10, 6, 12, 5, 9, 0, 7,
		  0, 15, 7, 4, 14, 2, 13, 1, 10, 6, 12, 11, 9, 5, 3, 8,
		  4, 1, 14, 8, 13, 6, 2, 11, 15, 12, 9, 7, 3, 10, 5, 0,
		  15, 12, 8, 2, 4, 9, 1, 7, 5, 11, 3, 14, 10, 0, 6, 13 },
		{ 15, 1, 8, 14, 6, 11, 3, 4, 9, 7, 2, 13, 12, 0, 5, 10,
		  3, 13, 4, 7, 15, 2, 8, 14, 12, 0, 1, 10, 6, 9, 11, 5,
		  0, 14, 7, 11, 10, 4, 13, 1, 5, 8, 12, 6, 9, 3, 2, 15,
		  13, 8, 10, 1, 3, 15, 4, 2, 11, 6, 7, 12, 0, 5, 14, 9 },
		{ 10, 0, 9, 14, 6, 3, 15, 5, 1, 13, 12, 7, 11, 4, 2, 8,
		  13, 7, 0, 9, 3, 4, 6, 10, 2, 8, 5, 14, 12, 11, 15, 1,
		  13, 6, 4, 9, 8, 15, 3, 0, 11, 1, 2, 12, 5, 10, 14, 7,
		  1, 10, 13, 0, 6, 9, 8, 7, 4, 15, 14, 3, 11, 5, 2, 12 },
		{ 7, 13, 14, 3, 0, 6, 9, 10, 1, 2, 8, 5, 11, 12, 4, 15,
		  13, 8, 11, 5, 6, 15, 0, 3, 4, 7, 2, 12, 1, 10, 14, 9,
		  10, 6, 9, 0, 12, 11, 7, 13, 15, 1, 3, 14, 5, 2, 8, 4,
		  3, 15, 0, 6, 10, 1, 13, 8, 9, 4, 5, 11, 12, 7, 2, 14 },
		{ 2, 12, 4, 1, 7, 10, 11, 6, 8, 5, 3, 15, 13, 0, 14, 9,
		  14, 11, 2, 12, 4, 7, 13, 1, 5, 0, 15, 10, 3, 9, 8, 6,
		  4, 2, 1, 11, 10, 13, 7, 8, 15, 9, 12, 5, 6, 3, 0, 14,
		  11, 8, 12, 7, 1, 14, 2, 13, 6, 15, 0, 9, 10, 4, 5, 3 },
		{ 12, 1, 10, 15, 9, 2, 6, 8, 0, 13, 3, 4, 14, 7, 5, 11,
		  10, 15, 4, 2, 7, 12, 9, 5, 6, 1, 13, 14, 0, 11, 3, 8,
		  9, 14, 15, 5, 2, 8, 12, 3, 7, 0, 4, 10, 1, 13, 11, 6,
		  4, 3, 2, 12, 9, 5, 15, 10, 11, 14, 1, 7, 6, 0, 8, 13 },
		{ 4, 11, 2, 14, 15, 0, 8, 13, 3, 12, 9, 7, 5, 10, 6, 1,
		  13, 0, 11, 7, 4, 9, 1, 10, 14, 3, 5, 12, 2, 15, 8, 6,
		  1, 4, 11, 13, 12, 3, 7, 14, 10, 15, 6, 8, 0, 5, 9, 2,
		  6, 11, 13, 8, 1, 4, 10, 7, 9, 5, 0, 15, 14, 2, 3, 12 },
		{ 13, 2, 8, 4, 6, 15, 11, 1, 10, 9, 3, 14, 5, 0, 12, 7,
		  1, 15, 13, 8, 10, 3, 7, 4, 12, 5, 6, 11, 0, 14, 9, 2,
		  7, 11, 4, 1, 9, 12, 14, 2, 0, 6, 10, 13, 15, 3, 5, 8,
		  2, 1, 14, 7, 4, 10, 8, 13, 15, 12, 9, 0, 3, 5, 6, 11 } };

	private static string des_crypt(string password, string salt_setting)
	{
		// The salt is the first 2 characters; each gives 6 bits, low bit first, that swap
		// expansion outputs i and i + 24 of the DES round function.
		string salt = salt_setting.Length > CRYPT_SALT_LENGTH ? salt_setting.Substring(0, CRYPT_SALT_LENGTH) : salt_setting;
		int[] expansion = (int[])DES_E.Clone();
		for (int i = 0; i < salt.Length; ++i)
		{
			int value = Math.Max(0, CRYPT_ALPHABET.IndexOf(salt[i]));
			for (int j = 0; j < 6; ++j)
			{
				if (((value >> j) & 1) != 0)
				{
					int swap = expansion[6 * i + j];
					expansion[6 * i + j] = expansion[6 * i + j + 24];
					expansion[6 * i + j + 24] = swap;
				}
			}
		}

		// The key is the 7 low bits of each of the first 8 password bytes, high bit first; the
		// eighth bit of each key byte (parity) stays 0.
		byte[] pw = Encoding.UTF8.GetBytes(password);
		byte[] key = new byte[64];
		for (int i = 0; i < 8 && i < pw.Length; ++i)
		{
			for (int j = 0; j < 7; ++j)
			{
				key[8 * i + j] = (byte)((pw[i] >> (6 - j)) & 1);
			}
		}
		byte[,] schedule = des_key_schedule(key);

		// 25 encryptions of a zero block.
		byte[] block = new byte[64];
		for (int round = 0; round < 25; ++round)
		{
			block = des_encrypt(block, schedule, expansion);
		}

		// 66 bits (the block and 2 zero bits) as 11 characters, 6 bits each, high bit first.
		StringBuilder result = new StringBuilder(salt, 13);
		for (int i = 0; i < 11; ++i)
		{
			int value = 0;
			for (int j = 0; j < 6; ++j)
			{
				int bit = 6 * i + j;
				value = (value << 1) | (bit < 64 ? block[bit] : 0);
			}
			result.Append(CRYPT_ALPHABET[value]);
		}
		return result.ToString();
	}

	private static byte[,] des_key_schedule(byte[] key)
	{
		byte[] cd = new byte[56];
		for (int i = 0; i < 56; ++i)
		{
			cd[i] = key[DES_PC1[i] - 1];
		}

		byte[,] schedule = new byte[16, 48];
		for (int round = 0; round < 16; ++round)
		{
			for (int shift = 0; shift < DES_SHIFTS[round]; ++shift)
			{
				// C and D (28 bits each) rotate left apart.
				byte c0 = cd[0];
				byte d0 = cd[28];
				Array.Copy(cd, 1, cd, 0, 27);
				Array.Copy(cd, 29, cd, 28, 27);
				cd[27] = c0;
				cd[55] = d0;
			}
			for (int i = 0; i < 48; ++i)
			{
				schedule[round, i] = cd[DES_PC2[i] - 1];
			}
		}
		return schedule;
	}

	private static byte[] des_encrypt(byte[] input, byte[,] schedule, int[] expansion)
	{
		byte[] left = new byte[32];
		byte[] right = new byte[32];
		for (int i = 0; i < 32; ++i)
		{
			left[i] = input[DES_IP[i] - 1];
			right[i] = input[DES_IP[i + 32] - 1];
		}

		byte[] s_output = new byte[32];
		for (int round = 0; round < 16; ++round)
		{
			for (int box = 0; box < 8; ++box)
			{
				int[] bits = new int[6];
				for (int j = 0; j < 6; ++j)
				{
					bits[j] = right[expansion[6 * box + j] - 1] ^ schedule[round, 6 * box + j];
				}
				int row = (bits[0] << 1) | bits[5];
				int column = (bits[1] << 3) | (bits[2] << 2) | (bits[3] << 1) | bits[4];
				int value = DES_S[box, 16 * row + column];
				for (int j = 0; j < 4; ++j)
				{
					s_output[4 * box + j] = (byte)((value >> (3 - j)) & 1);
				}
			}

			byte[] new_right = new byte[32];
			for (int i = 0; i < 32; ++i)
			{
				new_right[i] = (byte)(left[i] ^ s_output[DES_P[i] - 1]);
			}
			left = right;
			right = new_right;
		}

		// The halves swap after the last round.
		byte[] joined = new byte[64];
		Array.Copy(right, 0, joined, 0, 32);
		Array.Copy(left, 0, joined, 32, 32);
		byte[] output = new byte[64];
		for (int i = 0; i < 64; ++i)
		{
			output[i] = joined[DES_FP[i] - 1];
		}
		return output;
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
