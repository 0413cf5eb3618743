// Test double for the maker's server behind the gc/gcs dispatch: put first among the dispatch
// handlers, it takes every gc and gcs connection, records what is sent and answers with what the test
// sets (the dictionary GCServerCall hands back: "data" on success, "errorstr" on failure), passed
// through JSON as the wire does; at once, or on the next frame as an HTTP answer comes.
using System;
using System.Collections;
using System.Collections.Generic;

public class TestServerDispatch : Dispatch
{
	public static readonly TestServerDispatch Instance = new TestServerDispatch();

	public Func<Dictionary<string, object>, Dictionary<string, object>> Answer;
	public bool NextFrame;
	public readonly List<Dictionary<string, object>> Sent = new List<Dictionary<string, object>>();

	private TestServerDispatch()
	{
		URISchemes.Add("gc");
		URISchemes.Add("gcs");
	}

	/// <summary>Takes the place of the real server connection for every later connect.</summary>
	public static TestServerDispatch install()
	{
		Dispatch.connect("gcs://example.invalid/", string.Empty);
		List<Dispatch> handlers = (List<Dispatch>)World.get_static(typeof(Dispatch), "s_dispatch_handlers");
		handlers.Remove(Instance);
		handlers.Insert(0, Instance);
		World.set_static(typeof(IAPReceiptValidator), "s_dispatch", null);
		World.set_static(typeof(SocialApiRelay), "s_dispatch", null);
		Instance.Sent.Clear();
		Instance.NextFrame = false;
		return Instance;
	}

	public static Dictionary<string, object> data(Dictionary<string, object> data)
	{
		return new Dictionary<string, object> { { "success", true }, { "data", data } };
	}

	public static Dictionary<string, object> error(string text)
	{
		return new Dictionary<string, object> { { "success", false }, { "errorstr", text } };
	}

	public override Dispatch clone_and_connect(string URI_in, string network_name_in) { return this; }
	public override Dispatch clone_and_listen(string URI_in) { return null; }
	public override bool is_connected() { return true; }
	public override void disconnect(string URI_in = null) {}
	public override void send(Dictionary<string, object> send_data, string target_channel = null) { Sent.Add(send_data); }
	public override void update() {}

	public override void send(Dictionary<string, object> send_data, Action<Dictionary<string, object>> receive_callback)
	{
		Dictionary<string, object> sent = send_data.to_json().dictionary_from_json();
		Sent.Add(sent);
		Dictionary<string, object> answer = Answer(sent).to_json().dictionary_from_json();
		if (!NextFrame)
		{
			receive_callback(answer);
			return;
		}

		CoroutineManager.Instance.start_coroutine(new object(), "answer", answer_later(receive_callback, answer));
	}

	private static IEnumerator answer_later(Action<Dictionary<string, object>> receive_callback, Dictionary<string, object> answer)
	{
		yield return null;
		receive_callback(answer);
	}
}
