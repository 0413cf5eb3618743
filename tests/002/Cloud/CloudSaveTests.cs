/*
 * Tests the cloud save round trip against a TestCloudServer that answers the calls going through
 * TestServerDispatch and records each action name. Game-facing outcomes from GCCloudSaveManager,
 * plus post failures from GCCloudDataHandler, are collected as strings in order. Time moves only
 * through World.frames and World.seconds, which is when queued posts and answers run. The
 * connection state is switched by each test and set back to offline in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Cloud save: GCCloudSaveManager posts save states (obfuscated) through GCCloudDataHandler's
// queue, reads the header of saves on the server and loads one back.
public class CloudSaveTests : IDisposable
{
	private readonly List<string> m_events = new List<string>();
	private readonly Action m_posted;
	private readonly Action<string> m_post_failed;
	private readonly Action<string, int, string> m_loaded;
	private readonly Action<string> m_load_failed;
	private readonly Action<string> m_handler_post_failed;
	private readonly TestCloudServer m_server = new TestCloudServer();

	public CloudSaveTests()
	{
		World.start();
		TestServerDispatch dispatch = TestServerDispatch.install();
		dispatch.NextFrame = true;
		// Every server call is answered by the fake server, which keeps the saves per save type
		// and can return a wrong echo on request.
		dispatch.Answer = m_server.answer;
		GCCloudDataHandler.initialize("test-advertiser");
		m_posted = () => m_events.Add("posted");
		m_post_failed = e => m_events.Add("post failed " + e);
		m_loaded = (type, id, data) => m_events.Add("loaded " + type + " " + id + " " + data);
		m_load_failed = e => m_events.Add("load failed " + e);
		m_handler_post_failed = e => m_events.Add("handler post failed " + e);
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += m_posted;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += m_post_failed;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += m_loaded;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent += m_load_failed;
		GCCloudDataHandler.OnDataPostFailedEvent += m_handler_post_failed;
	}

	public void Dispose()
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent -= m_posted;
		GCCloudSaveManager.OnSaveStatePostFailedEvent -= m_post_failed;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent -= m_loaded;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent -= m_load_failed;
		GCCloudDataHandler.OnDataPostFailedEvent -= m_handler_post_failed;
		World.set_connected(false);
	}

	[Fact]
	public void a_save_posted_offline_goes_up_on_reconnect_and_the_latest_comes_back()
	{
		World.set_connected(false);
		World.frames(40);
		GCCloudSaveManager.post_state("player-1", "Game", "{\"coins\":5}");
		World.frames(5);
		// While offline, five frames after the post nothing reaches the server, and the handler
		// still holds the post as busy.
		Assert.Empty(m_server.Actions);
		Assert.True(GCCloudDataHandler.IsPostProcessBusy);

		World.set_connected(true);
		World.seconds(1.5f);
		Assert.Equal(new[] { "SaveState" }, m_server.Actions);
		// After reconnecting, one SaveState goes up; the stored save does not contain the JSON
		// text as given.
		Assert.DoesNotContain("coins", m_server.Saves["Game"][0]);
		Assert.Equal(new[] { "posted" }, m_events);

		GCCloudSaveManager.post_state("player-1", "Game", "{\"coins\":9}");
		World.frames(3);
		GCCloudSaveManager.load_header("player-1", null);
		World.frames(3);
		// The second post becomes save 2, so after load_header the type Game lists saves 1 and 2.
		Assert.Equal(new[] { 1, 2 }, GCCloudSaveManager.get_available_save_states("Game"));

		GCCloudSaveManager.load_latest_save_state("player-1", null, "Game");
		World.frames(3);
		// Loading the latest returns save 2 with its JSON as it was posted.
		Assert.Equal("loaded Game 2 {\"coins\":9}", m_events.Last());
		Assert.False(GCCloudDataHandler.IsPostProcessBusy);
	}

	[Fact]
	public void a_post_the_server_echoes_wrongly_is_retried_and_then_reported_failed_once()
	{
		World.set_connected(true);
		m_server.GarbleEcho = true;
		GCCloudSaveManager.post_state("player-2", "Game", "{\"coins\":1}");
		World.seconds(16f);
		// With every echo wrong, 16 seconds bring four SaveState attempts, then one handler
		// failure. The manager never reports success, and the queue ends free.
		Assert.Equal(4, m_server.Actions.Count);
		Assert.Equal(new[] { "handler post failed 50001:InvalidData" }, m_events.Where(e => e.StartsWith("handler")));
		Assert.DoesNotContain("posted", m_events);
		Assert.False(GCCloudDataHandler.IsPostProcessBusy);
	}

	[Fact]
	public void loads_and_posts_missing_what_they_need_fail_before_the_server()
	{
		World.set_connected(true);
		// An empty user id and empty save data are both rejected before anything is queued.
		GCCloudSaveManager.post_state(string.Empty, "Game", "{}");
		GCCloudSaveManager.post_state("player-3", "Game", string.Empty);
		// One stored save of type Game makes the header list that type.
		m_server.Saves["Game"] = new List<string> { "x" };
		GCCloudSaveManager.load_header("player-3", null);
		World.frames(3);
		Assert.Equal(new[] { "post failed User id was missing", "post failed Save Data was missing" }, m_events);
		m_events.Clear();
		GCCloudSaveManager.load_latest_save_state("player-3", null, "Other");
		// Save ids start at 1, as the round trip above shows, so id 0 is refused as not valid.
		GCCloudSaveManager.load_save_state("player-3", null, "Game", 0);
		GCCloudSaveManager.load_save_state(string.Empty, null, "Game", 1);
		Assert.Equal(new[] { "load failed Save Type not found", "load failed Save id not valid", "load failed User id was missing" }, m_events);
		// Only the header request reached the server.
		Assert.Equal(new[] { "GetSaveStateHeaderData" }, m_server.Actions);
	}
}
