// Stand-in for the maker's data portal server, which the game's GCServerCall requests reach through
// DispatchGCServer: receipt validation (validate_receipt.php), the player data api that cloud save and
// the social features use (social_api.php) and clearing players (clear_players.php). It answers the
// protocol the client speaks, on plain HTTP at 127.0.0.1, port 80:
//   request:  query app_id (or appid), nonce, key; a POST body of JSON. The key is the DES crypt(3) of the
//             body's top-level keys, the body's MD5 and the other query values, joined in order; it is
//             checked by crypting again with the key as salt.
//   answer:   {"data":{...},"server_time":"...","key":"<13 chars>"}, the key the crypt of data's keys and
//             the MD5 of the answer without its key; or {"err":{"code":n,"msg":"..."}}.
// The host name the game uses, dataportal.example, is pointed at this machine by the hosts setting
// (start/hosts). Player data and receipts are kept in dataportal.json beside the program, written after
// each request and read again when the server starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class DataPortalServer
{
	public const int PORT = 80;
	public const string HOST = "dataportal.example";

	// The error codes of the server api (as RESTfulServerCall.ErrorCode lists them).
	public const int ERROR_MISSING_NONCE = 2;
	public const int ERROR_MISSING_KEY = 3;
	public const int ERROR_MISSING_APP_ID = 4;
	public const int ERROR_INVALID_JSON = 5;
	public const int ERROR_INVALID_KEY = 6;
	public const int ERROR_MISSING_DATA = 11;

	// The player data api's status codes (UserDataRelay.VerificationCodes).
	public const int STATUS_SUCCESS = 0;
	public const int STATUS_INVALID_DATA = 50001;

	// The receipt validation answers (IAPReceiptValidator.DetailedValidationStatus).
	public const int RECEIPT_VALID = 0;
	public const int RECEIPT_INVALID = 1;
	public const int RECEIPT_DUPLICATE = 3;

	public static readonly string Store = Path.Combine(AppContext.BaseDirectory, "dataportal.json");

	static DataPortalServer s_instance;

	readonly TcpListener m_listener;
	readonly object m_lock = new object();
	// Save states: player -> save type -> save id -> data.
	[JsonProperty] readonly Dictionary<string, Dictionary<string, SortedDictionary<int, string>>> m_save_states = new Dictionary<string, Dictionary<string, SortedDictionary<int, string>>>();
	// Other player data: player -> data type -> value.
	[JsonProperty] readonly Dictionary<string, JObject> m_user_data = new Dictionary<string, JObject>();
	// Purchase token -> receipt id it was first validated with, and that receipt's answer.
	[JsonProperty] readonly Dictionary<string, string> m_receipt_tokens = new Dictionary<string, string>();
	[JsonProperty] readonly Dictionary<string, int> m_receipt_answers = new Dictionary<string, int>();

	DataPortalServer(TcpListener listener)
	{
		m_listener = listener;
		if (File.Exists(Store)) JsonConvert.PopulateObject(File.ReadAllText(Store), this);
		new Thread(serve) { IsBackground = true, Name = "DataPortalServer" }.Start();
	}

	/// <summary>Starts answering on 127.0.0.1 (once a process); null where the port can't be had.</summary>
	public static DataPortalServer start(int port = PORT)
	{
		if (s_instance != null) return s_instance;
		try {
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			s_instance = new DataPortalServer(listener);
		}
		catch (SocketException) {
			return null;
		}
		return s_instance;
	}

	void serve()
	{
		try {
			while (true) {
				TcpClient client = m_listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => handle(client));
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	void handle(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream()) {
			try {
				string request_line = read_line(stream);
				if (string.IsNullOrEmpty(request_line)) return;
				int length = 0;
				string line;
				while (!string.IsNullOrEmpty(line = read_line(stream))) {
					int colon = line.IndexOf(':');
					if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) {
						length = int.Parse(line.Substring(colon + 1).Trim());
					}
				}
				byte[] body = new byte[length];
				for (int read = 0; read < length;) {
					int n = stream.Read(body, read, length - read);
					if (n <= 0) break;
					read += n;
				}
				string[] parts = request_line.Split(' ');
				string answer = answer_request(parts.Length > 1 ? parts[1] : "/", Encoding.UTF8.GetString(body));
				byte[] content = Encoding.UTF8.GetBytes(answer);
				string head = "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
				byte[] head_bytes = Encoding.ASCII.GetBytes(head);
				stream.Write(head_bytes, 0, head_bytes.Length);
				stream.Write(content, 0, content.Length);
			}
			catch (IOException) { }
		}
	}

	static string read_line(Stream stream)
	{
		var line = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) >= 0 && b != '\n') {
			if (b != '\r') line.Append((char)b);
		}
		return line.ToString();
	}

	/// <summary>The answer to one request: its target (path and query) and its body.</summary>
	string answer_request(string target, string body)
	{
		int query_start = target.IndexOf('?');
		string path = query_start < 0 ? target : target.Substring(0, query_start);
		var query = new List<KeyValuePair<string, string>>();
		if (query_start >= 0) {
			foreach (string pair in target.Substring(query_start + 1).Split('&')) {
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				query.Add(eq < 0 ? new KeyValuePair<string, string>(pair, string.Empty) : new KeyValuePair<string, string>(pair.Substring(0, eq), pair.Substring(eq + 1)));
			}
		}

		string key = value_of(query, "key");
		if (value_of(query, "app_id") == null && value_of(query, "appid") == null) return error(ERROR_MISSING_APP_ID, "app id missing");
		if (value_of(query, "nonce") == null) return error(ERROR_MISSING_NONCE, "nonce missing");
		if (string.IsNullOrEmpty(key)) return error(ERROR_MISSING_KEY, "key missing");

		JObject data = null;
		var keys = new List<string>();
		if (body.Length > 0) {
			try {
				data = JObject.Parse(body);
			}
			catch (JsonReaderException) {
				return error(ERROR_INVALID_JSON, "body is not a JSON object");
			}
			keys.AddRange(data.Properties().Select(p => p.Name));
			keys.Add(CryptoUtilities.gc_md5(body));
		}
		keys.AddRange(query.Where(p => p.Key != "key").Select(p => p.Value));
		if (CryptoUtilities.gc_hash_crypt(key, keys.ToArray()) != key) return error(ERROR_INVALID_KEY, "key does not match");
		if (data == null) return error(ERROR_MISSING_DATA, "no data posted");

		JObject answer;
		lock (m_lock) {
			switch (path.Substring(path.LastIndexOf('/') + 1)) {
				case "validate_receipt.php": answer = validate_receipt(data); break;
				case "social_api.php": answer = social_api(data); break;
				case "clear_players.php": answer = clear_players(data); break;
				default: return error(ERROR_MISSING_DATA, "no such api: " + path);
			}
			File.WriteAllText(Store, JsonConvert.SerializeObject(this));
		}
		return signed(answer);
	}

	static string value_of(List<KeyValuePair<string, string>> query, string name)
	{
		foreach (var pair in query) {
			if (pair.Key == name) return pair.Value;
		}
		return null;
	}

	static string error(int code, string message)
	{
		return new JObject { ["err"] = new JObject { ["code"] = code, ["msg"] = message } }.ToString(Formatting.None);
	}

	/// <summary>The answer with its data, the server's time and the key over both.</summary>
	static string signed(JObject data)
	{
		var answer = new JObject { ["data"] = data, ["server_time"] = DateTimeOffset.UtcNow.ToString("o") };
		string unsigned = answer.ToString(Formatting.None);
		var keys = data.Properties().Select(p => p.Name).ToList();
		keys.Add(CryptoUtilities.gc_md5(unsigned));
		string key = CryptoUtilities.gc_hash_crypt(CryptoUtilities.generate_crypt_salt(), keys.ToArray());
		return unsigned.Substring(0, unsigned.Length - 1) + ",\"key\":" + JsonConvert.ToString(key) + "}";
	}

	/// <summary>
	/// A store receipt: Google's names the app's bundle and the purchase token, Amazon's the user and
	/// the receipt id. A token already validated under another receipt id is a duplicate; the same
	/// receipt sent again gets its first answer.
	/// </summary>
	JObject validate_receipt(JObject data)
	{
		string receipt_id = (string)data["ReceiptId"] ?? string.Empty;
		int status;
		if (!m_receipt_answers.TryGetValue(receipt_id, out status)) {
			string token = null;
			try {
				JObject receipt = JObject.Parse((string)data["Receipt"] ?? string.Empty);
				switch ((string)data["Platform"]) {
					case "Google": token = string.IsNullOrEmpty((string)receipt["bundle_id"]) ? null : (string)receipt["purchase_token"]; break;
					case "Amazon": token = string.IsNullOrEmpty((string)receipt["user_id"]) ? null : (string)receipt["purchase_token"]; break;
				}
			}
			catch (JsonReaderException) { }
			string first_receipt;
			if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty((string)data["Sku"])) status = RECEIPT_INVALID;
			else if (m_receipt_tokens.TryGetValue(token, out first_receipt) && first_receipt != receipt_id) status = RECEIPT_DUPLICATE;
			else {
				m_receipt_tokens[token] = receipt_id;
				status = RECEIPT_VALID;
			}
			m_receipt_answers[receipt_id] = status;
		}
		return new JObject { ["ReceiptStatus"] = status };
	}

	/// <summary>
	/// The player data api: the answer echoes the message posted (SendData), with the status and
	/// what the action returns (ReturnData).
	/// </summary>
	JObject social_api(JObject message)
	{
		string player = (string)message["PlayerId"];
		var send = message["SendData"] as JObject;
		if (string.IsNullOrEmpty(player) || send == null) return new JObject { ["Status"] = STATUS_INVALID_DATA };
		var user_data = send["UserData"] as JObject;
		var returned = new JObject();
		Dictionary<string, SortedDictionary<int, string>> states;
		if (!m_save_states.TryGetValue(player, out states)) {
			states = new Dictionary<string, SortedDictionary<int, string>>();
			m_save_states[player] = states;
		}

		switch ((string)send["Action"]) {
			case "GetSaveStateHeaderData": {
				var header = new JObject();
				foreach (var pair in states) header[pair.Key] = new JArray(pair.Value.Keys);
				returned["HeaderInfo"] = header;
				break;
			}
			case "SaveState": {
				string type = (string)user_data?["SaveStateType"];
				string state = (string)user_data?["SaveStateData"];
				if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(state)) return new JObject { ["Status"] = STATUS_INVALID_DATA };
				SortedDictionary<int, string> saves;
				if (!states.TryGetValue(type, out saves)) {
					saves = new SortedDictionary<int, string>();
					states[type] = saves;
				}
				// The save id is the time of the save, in epoch seconds, always later than the last.
				int id = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				if (saves.Count > 0 && saves.Keys.Last() >= id) id = saves.Keys.Last() + 1;
				saves[id] = state;
				break;
			}
			case "LoadState": {
				string type = (string)user_data?["SaveStateType"];
				int id = user_data?["SaveStateId"] == null ? 0 : (int)user_data["SaveStateId"];
				SortedDictionary<int, string> saves;
				string state;
				if (type == null || !states.TryGetValue(type, out saves) || !saves.TryGetValue(id, out state)) return new JObject { ["Status"] = STATUS_INVALID_DATA, ["SendData"] = message };
				returned["SaveStateData"] = state;
				break;
			}
			case "GetData": {
				var users = new JObject();
				var ids = new List<string> { player };
				if (send["FriendIds"] is JArray friends) ids.AddRange(friends.Select(f => (string)f));
				foreach (string id in ids) {
					JObject stored;
					var values = new JObject();
					m_user_data.TryGetValue(id, out stored);
					if (send["RequestedUserDataTypes"] is JArray types) {
						foreach (var type in types) values[(string)type] = stored?[(string)type]?.DeepClone();
					}
					else if (stored != null) values = (JObject)stored.DeepClone();
					users[id] = values;
				}
				returned["UserData"] = users;
				break;
			}
			default: {
				// Any other action posts player data: each entry of UserData is stored under its name.
				if (user_data == null) return new JObject { ["Status"] = STATUS_INVALID_DATA };
				JObject stored;
				if (!m_user_data.TryGetValue(player, out stored)) {
					stored = new JObject();
					m_user_data[player] = stored;
				}
				foreach (var pair in user_data) stored[pair.Key] = pair.Value.DeepClone();
				break;
			}
		}
		return new JObject { ["Status"] = STATUS_SUCCESS, ["SendData"] = message, ["ReturnData"] = returned };
	}

	JObject clear_players(JObject message)
	{
		if (message["ClearUsers"] is JArray users) {
			foreach (var user in users) {
				m_save_states.Remove((string)user);
				m_user_data.Remove((string)user);
			}
		}
		return new JObject { ["Status"] = STATUS_SUCCESS };
	}
}
