/*
 * Each test sends a call through a fresh gc dispatch to a local HTTP server whose answer delegate
 * plays the game server, then checks both the answer handed back and the request the server
 * recorded. Plain calls are answered with JSON whose appended key the dispatch must verify;
 * encrypted calls go through encrypted_answer, which checks the request's HMAC header and replies
 * with a binary frame. The answer comes back through a callback on a later frame, so call pumps
 * World frames until it arrives. GCServerCall.SessionToken is static, so Dispose clears it to keep
 * one test's token out of the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

// Server calls: a GCServerCall through the gc dispatch signs its request (an md5 of the posted
// JSON and a crypt key over the data keys and query values) and accepts an answer only when the
// answer's own key checks out.
public class ServerCallTests : IDisposable
{
	private readonly LocalHttpServer m_server = new LocalHttpServer();

	public ServerCallTests()
	{
		// World must be started before app_ids; "game-42" is the app_id the signing test later
		// finds in the query and in the signed strings.
		World.start();
		World.app_ids("GooglePlay", new Dictionary<string, string> { { "internal_cross_promotion_id", "game-42" } });
	}

	public void Dispose()
	{
		m_server.Dispose();
		GCServerCall.SessionToken = null;
	}

	/// <summary>The server's side of an encrypted exchange: checks the request's signature and reads it; answers signed and encrypted.</summary>
	private static (int, string, byte[]) encrypted_answer(LocalHttpServer.Request request, Dictionary<string, object> data, bool tamper)
	{
		string auth = request.Headers["Authorization"];
		// The header carries the session token set by the encrypted test, then base64 of a
		// two-byte version followed by the body's HMAC.
		Assert.StartsWith("gcst=session-1;gcv=", auth);
		byte[] gcv = Convert.FromBase64String(auth.Substring(auth.IndexOf("gcv=") + 4));
		Assert.Equal(1, System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(gcv, 0)));
		Assert.Equal(MessageAuth.hmac_sha256(request.BodyBytes, MessageAuth.SigningKey), gcv[2..]);
		// Body is replaced with the decrypted JSON so the test can check what was really sent.
		request.Body = System.Text.Encoding.UTF8.GetString(DataEncryptor.decrypt_data(null, request.BodyBytes));

		byte[] encrypted = DataEncryptor.encrypt_data(null, System.Text.Encoding.UTF8.GetBytes(new Dictionary<string, object> { { "data", data } }.to_json()));
		byte[] hmac = MessageAuth.hmac_sha256(encrypted, MessageAuth.SigningKey);
		// Flipping the low bit of the last ciphertext byte after the HMAC is taken makes the
		// frame's HMAC stale.
		if (tamper)
		{
			encrypted[encrypted.Length - 1] ^= 1;
		}

		// Frame layout: version 1 as two bytes, the HMAC length as a four-byte int (32 for
		// SHA-256), the HMAC, then the ciphertext, all big-endian.
		var frame = new List<byte>();
		frame.AddRange(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)1)));
		frame.AddRange(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(hmac.Length)));
		frame.AddRange(hmac);
		frame.AddRange(encrypted);
		return (200, "application/x-binary", frame.ToArray());
	}

	/// <summary>The answer as the maker's server signs it: a crypt key over the data keys and the md5 of the answer without its key.</summary>
	private static string signed_answer(Dictionary<string, object> data)
	{
		string unsigned_body = new Dictionary<string, object> { { "data", data } }.to_json();
		List<string> keys = new List<string>(data.Keys);
		// For data {Answer, Count} the signed strings are "Answer", "Count" and the md5 of the
		// body without its key.
		keys.Add(CryptoUtilities.gc_md5(unsigned_body));
		string key = CryptoUtilities.gc_hash_crypt(CryptoUtilities.generate_crypt_salt(), keys.ToArray());
		// Dropping the closing brace and re-adding it after "key" puts the key beside "data" at
		// the top level.
		return unsigned_body.Substring(0, unsigned_body.Length - 1) + ",\"key\":\"" + key + "\"}";
	}

	private Dictionary<string, object> call(Dictionary<string, object> send, bool encrypt = false)
	{
		// The gc dispatch itself, whatever test double stands first among the handlers.
		Dispatch dispatch = new DispatchGCServer().clone_and_connect("gc://localhost:" + m_server.Port + "/api.php", string.Empty);
		dispatch.set_control(DispatchGCServer.GC_SERVER_CALL_ENCRYPTION_FLAG_KEY, encrypt);
		Dictionary<string, object> answer = null;
		// The response arrives on a later frame; the loop gives it up to 10 seconds before NotNull
		// fails the test.
		dispatch.send(send, response => answer = response);
		Stopwatch clock = Stopwatch.StartNew();
		while (answer == null && clock.Elapsed.TotalSeconds < 10)
		{
			World.frames(1);
			System.Threading.Thread.Sleep(5);
		}

		Assert.NotNull(answer);
		return answer;
	}

	[Fact]
	public void a_signed_message_is_its_hmac_then_the_message_without_the_key()
	{
		byte[] data = System.Text.Encoding.UTF8.GetBytes("zoo");
		byte[] signed = MessageAuth.sign(data, MessageAuth.SigningKey);
		// The first 32 bytes are the HMAC, the SHA-256 length.
		Assert.Equal(MessageAuth.hmac_sha256(data, MessageAuth.SigningKey), signed[..32]);
		Assert.Equal(data, signed[32..]);
	}

	[Fact]
	public void a_posted_call_is_signed_and_a_signed_answer_is_accepted()
	{
		m_server.Answer = request => (200, signed_answer(new Dictionary<string, object> { { "Answer", "yes" }, { "Count", 3 } }));
		Dictionary<string, object> answer = call(new Dictionary<string, object> { { "Name", "zoo" }, { "Level", 7 } });

		Assert.Equal(true, answer["success"]);
		Dictionary<string, object> data = (Dictionary<string, object>)answer["data"];
		Assert.Equal("yes", data["Answer"]);

		LocalHttpServer.Request request = Assert.Single(m_server.Requests);
		Assert.Equal("POST", request.Method);
		Assert.Equal("/api.php", request.Path);
		Assert.Equal("application/json", request.ContentType);
		Assert.Equal("zoo", request.Body.dictionary_from_json()["Name"]);
		Assert.Equal("game-42", request.Query["app_id"]);
		string key = request.Query["key"];
		// Signed order: the data keys as sent, the md5 of the posted body, the app id, then the
		// nonce from the query.
		string[] signed = { "Name", "Level", CryptoUtilities.gc_md5(request.Body), "game-42", request.Query["nonce"] };
		// The key is passed back as salt, so it reproduces only if the same strings were hashed in
		// the same order.
		Assert.Equal(key, CryptoUtilities.gc_hash_crypt(key, signed));
	}

	[Fact]
	public void an_answer_with_a_wrong_key_an_error_or_a_failed_status_is_refused()
	{
		// Changing the data after it was keyed breaks the md5, so the keys differ.
		m_server.Answer = request => (200, signed_answer(new Dictionary<string, object> { { "Answer", "yes" } }).Replace("yes", "no!"));
		Assert.Equal("Keys failed to match.", call(new Dictionary<string, object> { { "A", 1 } })["errorstr"]);

		m_server.Answer = request => (200, "{\"err\":{\"code\":17,\"msg\":\"token expired\"}}");
		Dictionary<string, object> error = call(new Dictionary<string, object> { { "A", 1 } });
		Assert.Equal("Server returned error message: 'token expired', error code 17", error["errorstr"]);
		Assert.Equal(17, error["code"]);

		m_server.Answer = request => (200, "{\"data\":{}}");
		Assert.Equal("'Key' key is missing from the returned data.", call(new Dictionary<string, object> { { "A", 1 } })["errorstr"]);

		m_server.Answer = request => (500, "{}");
		// An empty call goes out as GET, which the next assertion checks on the last request.
		Assert.Equal(false, call(new Dictionary<string, object>())["success"]);
		Assert.Equal("GET", m_server.Requests[m_server.Requests.Count - 1].Method);
	}

	[Fact]
	public void an_encrypted_call_is_signed_and_sealed_both_ways_and_a_tampered_answer_is_refused()
	{
		// With no session token the encrypted call fails before any request is made.
		Assert.Equal("Session token is empty.", call(new Dictionary<string, object> { { "Secret", "x" } }, true)["errorstr"]);
		Assert.Empty(m_server.Requests);

		GCServerCall.SessionToken = "session-1";
		m_server.BinaryAnswer = request => encrypted_answer(request, new Dictionary<string, object> { { "Gems", 12 } }, false);
		// session_token in the data is dropped before sealing; the body check below sees only
		// Secret.
		Dictionary<string, object> answer = call(new Dictionary<string, object> { { "Secret", "x" }, { "session_token", "drop-me" } }, true);
		Assert.Equal(true, answer["success"]);
		Assert.Equal(12.0, Convert.ToDouble(((Dictionary<string, object>)answer["data"])["Gems"]));
		LocalHttpServer.Request request = Assert.Single(m_server.Requests);
		Assert.Equal("application/x-binary", request.ContentType);
		Assert.DoesNotContain("Secret", System.Text.Encoding.UTF8.GetString(request.BodyBytes));
		Assert.Equal(new Dictionary<string, object> { { "Secret", "x" } }, request.Body.dictionary_from_json());
		// Encrypted calls carry no crypt key in the query; the HMAC header authenticates them
		// instead.
		Assert.False(request.Query.ContainsKey("key"));

		m_server.BinaryAnswer = r => encrypted_answer(r, new Dictionary<string, object> { { "Gems", 12 } }, true);
		Assert.Equal("Generated HMAC hash did not match received hash.", call(new Dictionary<string, object> { { "Secret", "x" } }, true)["errorstr"]);
	}
}
