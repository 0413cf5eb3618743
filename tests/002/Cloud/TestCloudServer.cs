// Test double for the server's player-data api (social_api) that cloud save talks to: it keeps
// each player's posted save states in memory, numbered from 1 per save type, and answers as the
// server does: Status, the echo of what was sent (SendData) and what was asked for (ReturnData).
using System.Collections.Generic;

public class TestCloudServer
{
	public readonly Dictionary<string, List<string>> Saves = new Dictionary<string, List<string>>();
	public readonly List<string> Actions = new List<string>();

	/// <summary>When set, the echo of a posted save carries other data than was sent.</summary>
	public bool GarbleEcho;

	public Dictionary<string, object> answer(Dictionary<string, object> sent)
	{
		Dictionary<string, object> send = (Dictionary<string, object>)sent["SendData"];
		string action = (string)send["Action"];
		Dictionary<string, object> user = send.ContainsKey("UserData") ? (Dictionary<string, object>)send["UserData"] : null;
		Actions.Add(action);
		Dictionary<string, object> returned = new Dictionary<string, object>();
		switch (action)
		{
			case "SaveState":
				string type = (string)user["SaveStateType"];
				if (!Saves.ContainsKey(type))
				{
					Saves[type] = new List<string>();
				}

				Saves[type].Add((string)user["SaveStateData"]);
				if (GarbleEcho)
				{
					user["SaveStateData"] = "garbled";
				}
				break;

			case "GetSaveStateHeaderData":
				Dictionary<string, object> header = new Dictionary<string, object>();
				foreach (KeyValuePair<string, List<string>> pair in Saves)
				{
					List<object> ids = new List<object>();
					for (int i = 1; i <= pair.Value.Count; ++i)
					{
						ids.Add(i);
					}

					header[pair.Key] = ids;
				}

				returned["HeaderInfo"] = header;
				break;

			case "LoadState":
				returned["SaveStateData"] = Saves[(string)user["SaveStateType"]][System.Convert.ToInt32(user["SaveStateId"]) - 1];
				break;
		}

		return TestServerDispatch.data(new Dictionary<string, object> { { "Status", 0 }, { "SendData", sent }, { "ReturnData", returned } });
	}
}
