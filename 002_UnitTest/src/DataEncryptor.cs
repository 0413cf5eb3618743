/*
 * Holds shared crypto state for the process: one 256-bit AES instance that is created lazily, a
 * client RSA key pair, and a server RSA public key. encrypt_data frames every payload as a 2-byte
 * big-endian SYSTEM_VERSION, then a 4-byte big-endian IV length, then the IV, then the AES
 * ciphertext, and decrypt_data walks that same layout back. Both methods build the AES instance if
 * it is missing and then use its current key. Data can only be decrypted while the same key is
 * still loaded, so init_crypto_keys(true) and uninit_crypto_keys make earlier output unreadable.
 * Any failure is logged and returned as null instead of thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class DataEncryptor
{
	public const short SYSTEM_VERSION = 1;


	public static bool ErrorsEnabled = true;

	/// <summary>
	/// Null until generate_new_client_rsa_keys runs, and set back to null by clear_client_keys;
	/// each replacement Clear()s the old provider first.
	/// </summary>
	public static RSACryptoServiceProvider ClientRSA { get; private set; }
	public static RSACryptoServiceProvider ServerRSA { get; private set; }

	/// <summary>
	/// Reading the key creates the AES instance on first use, so the key it returns is the one that
	/// later encrypt_data and decrypt_data calls use, until it is forced anew or uninitialised.
	/// </summary>
	public static byte[] AesKey
	{
		get
		{
			if (aes == null)
			{
				init_crypto_keys();
			}

			return aes.Key;
		}
	}

	/// <summary>
	/// Shared by every caller, and decrypt_data overwrites its IV on every call, so overlapping
	/// encrypt and decrypt calls change each other's state.
	/// </summary>
	public static AesManaged aes;

	/// <summary>
	/// By default an existing instance and its key are kept; passing true always replaces them with
	/// a fresh 256-bit instance.
	/// </summary>
	public static void init_crypto_keys(bool force_new_key = false)
	{
		if (force_new_key == false && aes != null)
		{
			return;
		}

		aes = new AesManaged();
		aes.KeySize = 256;
	}

	/// <summary>
	/// Dropping the instance means the next AesKey read, encrypt_data or decrypt_data call creates
	/// a new key.
	/// </summary>
	public static void uninit_crypto_keys()
	{
		aes = null;
	}

	/// <summary>
	/// A 1024-bit pair is always generated first; a non-empty XML string then overwrites it with
	/// the imported key.
	/// </summary>
	public static void generate_new_client_rsa_keys(string xml_key_data = "")
	{
		if (ClientRSA != null)
		{
			ClientRSA.Clear();
		}

		ClientRSA = CryptoUtilities.create_rsa_keypair(1024);
		if (string.IsNullOrEmpty(xml_key_data) == false)
		{
			ClientRSA.FromXmlString(xml_key_data);
		}
	}

	public static void set_server_public_key(string base64_modulus, string base64_exponent)
	{
		if (ServerRSA != null)
		{
			ServerRSA.Clear();
		}

		ServerRSA = CryptoUtilities.create_rsa_from_public_key(base64_modulus, base64_exponent);
	}

	/// <summary>
	/// The string is split on ':' and must yield exactly two parts. The first part is passed as the
	/// modulus and the second as the exponent, the same order get_client_public_key writes. For
	/// example, "AQAB:xyz" gives two parts, while "a:b:c" gives three and returns false.
	/// </summary>
	public static bool set_server_public_key(string combined_base64_exponent_and_modulus)
	{
		if (string.IsNullOrEmpty(combined_base64_exponent_and_modulus))
		{
			return false;
		}

		var split_key_data = combined_base64_exponent_and_modulus.Split(new char[]{':'});
		if (split_key_data.Length != 2)
		{
			return false;
		}

		DataEncryptor.set_server_public_key(split_key_data[0], split_key_data[1]);
		return (ServerRSA != null);
	}

	/// <summary>
	/// Writes base64 modulus, ':', base64 exponent, the format the single-string
	/// set_server_public_key splits. Returns an empty string when the export yields no value.
	/// </summary>
	public static string get_client_public_key()
	{
		RSAParameters? rsa_params = CryptoUtilities.export_rsa_key_to_parameters(ClientRSA, false);
		if (!rsa_params.HasValue)
		{
			return string.Empty;
		}

		return Convert.ToBase64String(rsa_params.Value.Modulus) + ":" + Convert.ToBase64String(rsa_params.Value.Exponent);
	}

	public static void clear_client_keys()
	{
		if (ClientRSA != null)
		{
			ClientRSA.Clear();
			ClientRSA = null;
		}
	}

	public static void clear_server_keys()
	{
		if (ServerRSA != null)
		{
			ServerRSA.Clear();
			ServerRSA = null;
		}
	}

	public static byte[] encrypt_data_with_server_public_key(byte[] input_data)
	{
		return encrypt_data(ServerRSA, input_data);
	}

	public static byte[] decrypt_data_with_client_private_key(byte[] input_data)
	{
		return decrypt_data(ClientRSA, input_data);
	}

	public static byte[] decrypt_data_with_server_public_key(byte[] input_data)
	{
		return decrypt_data(ServerRSA, input_data);
	}

	public static byte[] encrypt_data(RSACryptoServiceProvider rsa, byte[] input_data)
	{
		byte[] output_data = null;
		if (aes == null)
		{
			init_crypto_keys();
		}

		try
		{
			// A fresh IV is made for each message. AES IVs are 16 bytes, so the header is 2 + 4 +
			// 16 = 22 bytes before the ciphertext.
			aes.GenerateIV();
			int iv_size = aes.IV.Length;

			// SYSTEM_VERSION is a short, so the 2-byte overload is used; the value 1 becomes bytes
			// 00 01, and an IV size of 16 becomes 00 00 00 10.
			var system_version_as_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(SYSTEM_VERSION));
			var iv_size_as_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iv_size));

			using (var ms = new MemoryStream())
			{
				ms.Write(system_version_as_bytes, 0, sizeof(short));
				ms.Write(iv_size_as_bytes, 0, 4);

				ms.Write(aes.IV, 0, iv_size);

				// Encrypt the incoming data using encryption stream.
				var enc = aes.CreateEncryptor();
				using (var cs = new CryptoStream(ms, enc, CryptoStreamMode.Write))
				{
					int bytes_read = 0;

					// The input is copied through in 16-byte chunks. The last pass of the loop
					// reads 0 bytes and writes nothing.
					int data_read_size = aes.BlockSize / 8;
					byte[] temp_data = new byte[data_read_size];
					using (var ms_unencrypted = new MemoryStream(input_data, false))
					{
						// Read the unencrypted data from the memory stream into our data, write it out
						// to encrypt to the output stream.
						do
						{
							bytes_read = ms_unencrypted.Read(temp_data, 0, data_read_size);
							cs.Write(temp_data, 0, bytes_read);
						} while (bytes_read > 0);
					}

					// Writes the padded final block into ms, so that ms.ToArray below contains the
					// whole ciphertext.
					cs.FlushFinalBlock();
				}

				output_data = ms.ToArray();
			}
		}
		catch (Exception error)
		{
			// Callers must check for null; a partial buffer is never returned.
			debug_log_error("encrypt_data() - caught error \"" + error.Message + "\" - skipping encryption.");
			return null;
		}

		return output_data;
	}

	public static byte[] decrypt_data(RSACryptoServiceProvider rsa, byte[] input_data)
	{
		byte[] output_data = null;
		if (aes == null)
		{
			init_crypto_keys();
		}

		try
		{
			using (var ms = new MemoryStream(input_data, false))
			{
				var system_version_as_bytes = new byte[sizeof(short)];
				var iv_size_as_bytes = new byte[4];

				// Running offset into the blob: 6 after the version and IV-length fields.
				int bytes_read = system_version_as_bytes.Length + iv_size_as_bytes.Length;

				ms.Read(system_version_as_bytes, 0, sizeof(short));
				ms.Seek(system_version_as_bytes.Length, SeekOrigin.Begin);
				ms.Read(iv_size_as_bytes, 0, 4);

				// Bytes 00 00 00 10 decode to 16, which places the IV at offsets 6..21 and the
				// ciphertext from offset 22.
				int iv_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(iv_size_as_bytes, startIndex: 0));
				int iv_start_offset = bytes_read;

				bytes_read += iv_size;
				int data_start_offset = bytes_read;

				// Read the IV from the data blob so we can decrypt the encrypted data.
				byte[] iv_data = new byte[iv_size];
				ms.Seek(iv_start_offset, SeekOrigin.Begin);
				ms.Read(iv_data, 0, iv_size);
				// Sets the IV on the shared instance; the key is left as it is, so it must match
				// the key that encrypted the blob.
				aes.IV = iv_data;

				// Decrypt the data after skipping the IV.
				var decrypt_blob = aes.CreateDecryptor(aes.Key, aes.IV);
				using (var ms_unencrypted = new MemoryStream())
				{
					int data_read = 0;
					int data_read_size = aes.BlockSize / 8;
					byte[] temp_data = new byte[data_read_size];

					ms.Seek(data_start_offset, SeekOrigin.Begin);
					using (var cs = new CryptoStream(ms_unencrypted, decrypt_blob, CryptoStreamMode.Write))
					{
						do
						{
							data_read = ms.Read(temp_data, 0, data_read_size);
							if (data_read > 0)
							{
								cs.Write(temp_data, 0, data_read);
							}
						} while (data_read > 0);

						// Removes the padding. A wrong key or damaged data makes this throw, and
						// the catch turns that into a null result.
						cs.FlushFinalBlock();
					}

					output_data = ms_unencrypted.ToArray();
				}
			}
		}
		catch (Exception error)
		{
			debug_log_error("decrypt_data() - caught error \"" + error.Message + "\" - skipping decryption.");
			return null;
		}

		return output_data;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private static void debug_log_error(string msg)
	{
		if (ErrorsEnabled == false)
		{
			return;
		}
	}
}
