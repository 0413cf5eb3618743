/*
 * Unit tests for MessageAuth.hmac_sha256 and the length of MessageAuth.SigningKey, run by the
 * UnitTest framework through the UnitTestMethod attribute. test_hmac hashes a fixed list of
 * strings under one key and compares the hex output with stored digests index by index, so the two
 * arrays must keep the same length and order. test_hmac_rfc_4231 decodes hex keys and messages
 * with CryptoUtilities.dehexify_string, hashes them, hex-encodes the result and compares it with a
 * fixed expected digest, one of them truncated before comparison.
 */
using System.Security.Cryptography;
using System.Text;
using System.Linq;

// Encryption Test Class
public class MessageAuth_UnitTest : UnitTest.TestCase
{
    [UnitTest.UnitTestMethod]
    public void test_hmac()
    {
        //list of normal test cases
        var test_values = new string[] 
        {   
            //here is a sampling of strings to test with
            null,
            string.Empty,
            "a",
            "Hi",
            "Hello There!",
            "Peter Piper picked a peck of pickled peppers",
            "756014",
			"{\"images\" : [    {      \"filename\" : \"Icon.png\",      \"idiom\" : \"iphone\",      \"scale\" : \"1x\",      \"size\" : \"57x57\"    },    {      \"filename\" : \"Icon@2x.png\",      \"idiom\" : \"iphone\",      \"scale\" : \"2x\",      \"size\" : \"57x57\"    }  ],  \"info\" : {    \"author\" : \"xcode\",    \"version\" : 1  },  \"properties\" : {    \"pre-rendered\" : false  }}"  
        };

        // Expected digests pair with test_values by index; the first two are identical, so
        // hmac_sha256 must treat null input the same as an empty string.
        var results = new string[] 
        {
            //this is the hash of the strings above
            "a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
            "a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088",
            "54f816deabdb586f7925a714bf978324c23e717779b2871daec8e693098a37c0",
            "3e0d36566a46bcef55b896d2ff59f0b819c34f131ee3e54629a5134508600dc7",
            "1b7ea56d415393df143321023be94770905c36f113a5a990b92d389bd28b126f",
            "75c8092457e2d3fcc7be4a78cff4f488f241ed32a1288a01fed2c021984e4a2c",
            "5cbf9b258d89f76af43a1f7b1ef86cbce31e065624a9c0332ee28cb2ab1ab7ec",
            "ae532014d16b59730e184bf869d088bd04758a97e817a3272eb8ffd559e3f9d9"
        };

        //the key to be used to hash
        var message_key = Encoding.UTF8.GetBytes("<HMAC_TEST_KEY>");
        // Only the length of SigningKey, 64 bytes, is asserted, not its content; the loop below
        // signs with message_key instead.
        var sign_key = MessageAuth.SigningKey;

        //assert that the signing key is correct
        UnitTest.Assert.isEqual(sign_key.Length, 64);

        //here we compare hashes
        for (var i = 0; i < test_values.Length; i++)
        {//b/c nulls aren't strings
            // Null is passed through as null rather than encoded, so hmac_sha256's own null
            // handling is what gets tested.
            var bytes_to_sign = test_values[i] == null ? null : System.Text.Encoding.UTF8.GetBytes(test_values[i]);
            var hashbytes = MessageAuth.hmac_sha256(bytes_to_sign, message_key);
            // Digests are compared as strings, so hexify_bytes must produce the same lowercase hex
            // form the expected values use.
            var hash = CryptoUtilities.hexify_bytes(hashbytes);

            UnitTest.Assert.isEqual(results[i], hash);
        }
    }

    [UnitTest.UnitTestMethod]
    public void test_hmac_rfc_4231()
    {
        //here we have various test cases form this rfc document
        //rfc 4231
        //http://www.ietf.org/rfc/rfc4231.txt
        var key = CryptoUtilities.dehexify_string("0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b");
        // Each block reuses key, data, hash and hash_hex in the same steps: decode the hex key and
        // message, hash, hex-encode, then compare.
        var data = CryptoUtilities.dehexify_string("4869205468657265");
        var hash = MessageAuth.hmac_sha256(data, key);
        var hash_hex = CryptoUtilities.hexify_bytes(hash);
        var expected = "b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7";
        UnitTest.Assert.isEqual(expected, hash_hex);

        key = CryptoUtilities.dehexify_string("4a656665");
        data = CryptoUtilities.dehexify_string("7768617420646f2079612077616e7420666f72206e6f7468696e673f");
        hash = MessageAuth.hmac_sha256(data, key);
        hash_hex = CryptoUtilities.hexify_bytes(hash);
        expected = "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843";
        UnitTest.Assert.isEqual(expected, hash_hex);

        key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
        data = CryptoUtilities.dehexify_string("dddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddd");
        hash = MessageAuth.hmac_sha256(data, key);
        hash_hex = CryptoUtilities.hexify_bytes(hash);
        expected = "773ea91e36800e46854db8ebd09181a72959098b3ef8c122d9635514ced565fe";
        UnitTest.Assert.isEqual(expected, hash_hex);

        key = CryptoUtilities.dehexify_string("0102030405060708090a0b0c0d0e0f10111213141516171819");
        data = CryptoUtilities.dehexify_string("cdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcd");
        hash = MessageAuth.hmac_sha256(data, key);
        hash_hex = CryptoUtilities.hexify_bytes(hash);
        expected = "82558a389a443c0ea4cc819899f2083a85f0faa3e578f8077a2e3ff46729665b";
        UnitTest.Assert.isEqual(expected, hash_hex);

        key = CryptoUtilities.dehexify_string("0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c0c");
        data = CryptoUtilities.dehexify_string("546573742057697468205472756e636174696f6e");
        hash = MessageAuth.hmac_sha256(data, key);
        // Only the first 16 bytes of the 32-byte digest are compared in this case, matching the
        // 32-character expected string.
        hash = hash.Take(16).ToArray(); //special test case

        hash_hex = CryptoUtilities.hexify_bytes(hash);
        expected = "a3b6167473100ee06e0c796c2955552b";
        UnitTest.Assert.isEqual(expected, hash_hex);


        // The key is one long hex string split across literals and joined before decoding.
        key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" +
                                              "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" +
                                              "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" +
                                              "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" +
                                              "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa" +
                                              "aaaaaaaaaaaa");
        // The message is likewise joined from two literals before decoding.
        data = CryptoUtilities.dehexify_string("54657374205573696e67204c6172676572" +
                                               "205468616e20426c6f636b2d53697a65204b6579202d2048617368204b6579204669727374");
        hash = MessageAuth.hmac_sha256(data, key);


        hash_hex = CryptoUtilities.hexify_bytes(hash);
        expected = "60e431591ee0b67f0d8a26aacbf5b77f8e0bc6213728c5140546040f0ee37f54";
        UnitTest.Assert.isEqual(expected, hash_hex);
    }
}
