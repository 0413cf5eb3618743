using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;

// HMAC Related Note:
//
// There are two public API functions that are of interest here, ‘sign(…)’ and
// ‘hmac_sha256(…).
// ‘hmac_sha256(…)’ is the raw algorithm for HMAC. This function uses two blocks of memory as
// statics for generating the inner and outer HMAC hash. The function does not modify the
// secret key. This function is used by signature verification algorithm to calculate a hash of
// the message, and then hash the result against the secret key and message again to
// compare it against the provided signature.

// The sign(...) function uses the hmac_sha256(...) function to create the HMAC hash, then it
// strings together the hash with a copy of the message.
//
// The ‘verify_hmac()’ and ‘verify_hmac_rfc_4231()’ functions run the HMAC algorithm against
// known test vectors. These functions are good examples for how to make use
// of hmac_sha256(...).

public class MessageAuth
{
	public static byte[] SigningKey
	{
		get { return s_hmac_key; }
	}

	// HMAC can be calculated on a message of any arbitrary length, with a key (called the
	// Secret Key) that is 64B long (if shorter than 64B, 0’s must be padded into the key to
	// make it exactly 64B, and if longer it is hashed with SHA256 to make it 32B long). HMAC
	// calculates a new 32B hash by taking into account both the incoming data AND the key.
	// HMAC is well accepted and secure so long as the Secret Key is kept a complete secret
	// (no one should ever be able to read the Secret Key, it should always remain
	// hidden/protected).
	//
	// Pass true for ‘return_hash_only’ to get only the HMAC without the message appended.

	public const int BLOCK_SIZE = 64;
	private const int OUTPUT_SIZE = 32;

	public static byte[] sign(byte[] data, byte[] key, bool return_hash_only = false)
	{
		if (return_hash_only == true)
		{
			return hmac_sha256(data, key);
		}

		// Make space to send the Message/HMAC combination in a single buffer, the HMAC first.
		byte[] result_hash = new byte[OUTPUT_SIZE + data.Length];

		byte[] hash = hmac_sha256(data, key);
		hash.CopyTo(result_hash, 0);
		data.CopyTo(result_hash, hash.Length);

		return result_hash;
	}

	public static byte[] hmac_sha256(byte[] data, byte[] key)
	{
		if (data == null)
		{
			data = new byte[0];
		}

		// Check to make sure we are not using a key larger than the block size.
		if (key.Length > BLOCK_SIZE)
		{
			SHA256 sha1_bigkey = SHA256.Create();
			key = sha1_bigkey.ComputeHash(key);
			sha1_bigkey.Clear();
		}

		// Build the inner and outer padding.
		System.Array.Clear(s_ipad, 0, BLOCK_SIZE);
		System.Array.Clear(s_opad, 0, BLOCK_SIZE);

		key.CopyTo(s_ipad, 0);
		key.CopyTo(s_opad, 0);

		for (int i = 0; i < BLOCK_SIZE; ++i)
		{
			s_ipad[i] ^= 0x36;
			s_opad[i] ^= 0x5C;
		}

		SHA256 sha_inner = SHA256.Create();

		// Concat inner pad with the message, input (Pad * i_pad || message).
		byte[] inner_concat = new byte[s_ipad.Length + data.Length];
		s_ipad.CopyTo(inner_concat, 0);
		data.CopyTo(inner_concat, s_ipad.Length);

		// Apply inner hash, output H(Pad * i_pad || message).
		s_inner_hash = sha_inner.ComputeHash(inner_concat);

		SHA256 sha_outer = SHA256.Create();

		// Concat outer pad with the inner hash, input (Pad * o_pad || H(Pad * i_pad || message)).
		s_opad.CopyTo(s_outer_concat, 0);
		s_inner_hash.CopyTo(s_outer_concat, s_opad.Length);

		// Apply the outer hash, output the final hash, H(Pad * o_pad || H(Pad * i_pad || message)).
		byte[] hmac = sha_outer.ComputeHash(s_outer_concat);

		sha_inner.Clear();
		sha_outer.Clear();
		return hmac;
	}

	// Hash input taken from: http://tools.ietf.org/html/rfc4231
	public static void verify_hmac_rfc_4231()
	{
		byte[] key = CryptoUtilities.dehexify_string("0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b");
		byte[] data = CryptoUtilities.dehexify_string("4869205468657265");
		byte[] hmac = hmac_sha256(data, key);
		string hmac_string = CryptoUtilities.hexify_bytes(hmac, trailing_commas: false);
		string expected_hmac_string = "b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7";

		key = CryptoUtilities.dehexify_string("4a656665");
		data = CryptoUtilities.dehexify_string("7768617420646f2079612077616e7420666f72206e6f7468696e673f");
		hmac = hmac_sha256(data, key);
		hmac_string = CryptoUtilities.hexify_bytes(hmac, trailing_commas: false);
		expected_hmac_string = "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843";

		key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
		data = CryptoUtilities.dehexify_string("dddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddd");
		hmac = hmac_sha256(data, key);
		hmac_string = CryptoUtilities.hexify_bytes(hmac, trailing_commas: false);
		expected_hmac_string = "773ea91e36800e46854db8ebd09181a72959098b3ef8c122d9635514ced565fe";

		key = CryptoUtilities.dehexify_string("0102030405060708090a0b0c0d0e0f10111213141516171819");
		data = CryptoUtilities.dehexify_string("cdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcd");
		hmac = hmac_sha256(data, key);
		hmac_string = CryptoUtilities.hexify_bytes(hmac, trailing_commas: false);
		expected_hmac_string = "82558a389a443c0ea4cc819899f2083a85f0faa3e578f8077a2e3ff46729665b";
	}

	public static void verify_hmac()
	{
		string[] test_message = {
			null,
			string.Empty,
			"a",
			"Hi",
			"Hello There!",
			"Peter Piper picked a peck of pickled peppers",
			"756014",
			@"{""images"" : [    {      ""filename"" : ""Icon.png"",      ""idiom"" : ""iphone"",      ""scale"" : ""1x"",      ""size"" : ""57x57""    },    {      ""filename"" : ""Icon@2x.png"",      ""idiom"" : ""iphone"",      ""scale"" : ""2x"",      ""size"" : ""57x57""    }  ],  ""info"" : {    ""author"" : ""xcode"",    ""version"" : 1  },  ""properties"" : {    ""pre-rendered"" : false  }}",
			};

		string[] expected_hmac_string = {
			"a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
			"a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
			"54f816deabdb586f7925a714bf978324c23e717779b2871daec8e693098a37c0",
			"3e0d36566a46bcef55b896d2ff59f0b819c34f131ee3e54629a5134508600dc7",
			"1b7ea56d415393df143321023be94770905c36f113a5a990b92d389bd28b126f",
			"75c8092457e2d3fcc7be4a78cff4f488f241ed32a1288a01fed2c021984e4a2c",
			"5cbf9b258d89f76af43a1f7b1ef86cbce31e065624a9c0332ee28cb2ab1ab7ec",
			"ae532014d16b59730e184bf869d088bd04758a97e817a3272eb8ffd559e3f9d9",
			};

		// This is the key the test messages are hashed with.
		var key_data =@"1i074fg;vilkzxncgku126-tpcghyq8ycf5b[2q9p4yutcp2`87y]7ckle;mqH3G";
		byte[] key = Encoding.UTF8.GetBytes(key_data);

		byte[] hmac_key = MessageAuth.SigningKey;

		for (int i = 0; i < test_message.Length; ++i)
		{
			byte[] data = test_message[i] == null ? null : Encoding.UTF8.GetBytes(test_message[i]);
			byte[] hmac = hmac_sha256(data, key);

			string hmac_string = CryptoUtilities.hexify_bytes(hmac, trailing_commas: false);
		}
	}

	// Reduce allocs/dealloc by reusing the inputs from run to run.
	static private byte[] s_ipad = new byte[MessageAuth.BLOCK_SIZE];
	static private byte[] s_opad = new byte[MessageAuth.BLOCK_SIZE];

	static private byte[] s_inner_hash = new byte[MessageAuth.OUTPUT_SIZE];
	static private byte[] s_outer_concat = new byte[MessageAuth.OUTPUT_SIZE+MessageAuth.BLOCK_SIZE];

	// A random HMAC key to use of our length.
	static private byte[] s_hmac_key = CryptoUtilities.get_random_bytes(MessageAuth.BLOCK_SIZE);
}
