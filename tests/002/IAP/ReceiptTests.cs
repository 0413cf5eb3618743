/*
 * Receipts come from purchase_receipt() for the Coins offer on Google, and TestServerDispatch
 * plays the validation server: its Answer decides each reply and Sent records each request's data.
 * restart() drops the manager's implementation and initializes it again, so what the manager knows
 * afterwards comes from the receipt file. Validation is tried when a receipt is created and again
 * on initialize. The events gathered in m_events show each verdict.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Receipts: IAPReceiptManager keeps each purchase receipt encrypted on disk until the server has
// judged it, and retries while it cannot.
public class ReceiptTests : IDisposable
{
	private readonly List<string> m_events = new List<string>();
	private readonly Action<IAPReceipt, IAPOffer> m_validated;
	private readonly Action<IAPReceipt> m_invalidated;

	public ReceiptTests()
	{
		m_validated = (receipt, offer) => m_events.Add("valid " + receipt.receipt_id + " " + offer.Name);
		m_invalidated = receipt => m_events.Add("invalid " + receipt.receipt_id);
		IAPReceiptManager.on_receipt_validated_event += m_validated;
		IAPReceiptManager.on_receipt_invalidated_event += m_invalidated;
	}

	public void Dispose()
	{
		IAPReceiptManager.on_receipt_validated_event -= m_validated;
		IAPReceiptManager.on_receipt_invalidated_event -= m_invalidated;
		World.set_connected(false);
	}

	private static IAPReceipt purchase_receipt()
	{
		return IAPReceiptManager.Instance.create_and_validate_receipt("{\"purchase_token\":\"t1\"}", "com.game.coins", IAPWorld.CoinsOffer,
			new Dictionary<string, string> { { "Offer", "Coins" } }, null, IAPReceiptValidator.Platforms.Google);
	}

	private static void restart()
	{
		Singleton<IAPReceiptManager>.Instance.set_implementation(null);
		Singleton<IAPReceiptManager>.Instance.initialize(false);
	}

	[Fact]
	public void a_receipt_waits_encrypted_on_disk_across_a_restart_and_is_validated_once_online()
	{
		IAPWorld.build("GooglePlay");
		TestServerDispatch server = TestServerDispatch.install();
		// ReceiptStatus 0 is the answer this test expects to count as valid.
		server.Answer = sent => TestServerDispatch.data(new Dictionary<string, object> { { "ReceiptStatus", 0 } });
		World.set_connected(false);
		IAPReceipt receipt = purchase_receipt();

		// The file on disk must not show the sku in plain text, and nothing is sent while offline.
		string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "IAP", "receipts.txt"));
		Assert.DoesNotContain("com.game.coins", file);
		Assert.Empty(server.Sent);

		World.set_connected(true);
		// Once online, the restart reloads the receipt and sends it exactly once, with SendCount 1
		// read back as a double.
		restart();
		Dictionary<string, object> sent = Assert.Single(server.Sent);
		Assert.Equal(receipt.receipt_id, sent["ReceiptId"]);
		Assert.Equal("Google", sent["Platform"]);
		Assert.Equal(1.0, sent["SendCount"]);
		Assert.Equal(new[] { "valid " + receipt.receipt_id + " Coins" }, m_events);
		Assert.Equal(new[] { receipt.receipt_id }, IAPManager.Instance.get_all_valid_unconsumed_receipt_ids());

		// The deletion is persisted: after a second restart no valid unconsumed receipt remains.
		IAPManager.Instance.delete_receipt(receipt.receipt_id);
		restart();
		Assert.Empty(IAPManager.Instance.get_all_valid_unconsumed_receipt_ids());
	}

	[Fact]
	public void a_server_error_keeps_the_receipt_queued_and_a_bad_verdict_marks_it_invalid()
	{
		IAPWorld.build("GooglePlay");
		TestServerDispatch server = TestServerDispatch.install();
		// A failed status leaves the receipt pending and fires no event.
		server.Answer = sent => TestServerDispatch.error("Server returned a failed status code of: 500");
		IAPReceipt receipt = purchase_receipt();
		Assert.Single(server.Sent);
		Assert.Empty(m_events);
		Assert.Equal(new[] { receipt.receipt_id }, Singleton<IAPReceiptManager>.Instance.get_all_pending_receipts().Select(r => r.receipt_id));

		server.Answer = sent => TestServerDispatch.data(new Dictionary<string, object> { { "ReceiptStatus", 3 } });
		// 5.5 seconds of world time lets the manager retry. The second send carries SendCount 2,
		// and ReceiptStatus 3 counts as invalid, which moves the receipt from pending to the
		// invalid unconsumed list.
		World.seconds(5.5f);
		Assert.Equal(2, server.Sent.Count);
		Assert.Equal(2.0, server.Sent[1]["SendCount"]);
		Assert.Equal(new[] { "invalid " + receipt.receipt_id }, m_events);
		Assert.Equal(new[] { receipt.receipt_id }, IAPManager.Instance.get_all_invalid_unconsumed_receipt_ids());
		Assert.Empty(Singleton<IAPReceiptManager>.Instance.get_all_pending_receipts());
	}

	[Fact]
	public void receipt_file_entries_missing_what_validation_needs_are_dropped()
	{
		// Entry b lacks a sku and c has a negative send_count, so both are dropped; d has an
		// unknown status and no send_count yet is kept, read as Pending.
		string text = @"{""receipts"":[
			{""receipt_id"":""a"",""sku"":""s"",""receipt"":""r"",""send_count"":2,""validation_status"":""valid""},
			{""receipt_id"":""b"",""receipt"":""r"",""send_count"":0},
			{""receipt_id"":""c"",""sku"":""s"",""receipt"":""r"",""send_count"":-1},
			{""receipt_id"":""d"",""sku"":""s"",""receipt"":""r"",""validation_status"":""lost""}]}";
		List<IAPReceipt> receipts = IAPReceipt.parse_receipts(text);
		Assert.Equal(new[] { "a", "d" }, receipts.Select(r => r.receipt_id));
		Assert.Equal(IAPReceipt.ValidationStatus.Valid, receipts[0].validation_status);
		Assert.Equal(2, receipts[0].send_count);
		Assert.Equal(IAPReceipt.ValidationStatus.Pending, receipts[1].validation_status);
		// Text that is not JSON yields an empty list rather than null.
		Assert.Empty(IAPReceipt.parse_receipts("garbage"));
	}
}
