/*
 * Fills the feedback screen's inputs and taps send, then judges the result three ways: by the
 * popup that comes up, by the static NumEmailSent counter, and by the files that appear in
 * MailServer.Mailbox. The refusal test tries each bad pair in turn and closes the message popup
 * between tries. The mailing test waits for the screen to close and then reads the one new mailbox
 * file. Both run inside the shared Game collection's live scene and end on the map.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Send feedback: the screen checks what the player typed before it mails anything, then mails it
/// with the player's files attached through the mail server (its stand-in) over SMTP with TLS.
/// </summary>
[Collection("Game")]
public class FeedbackTests
{
	[Fact]
	public void feedback_without_a_body_or_with_the_placeholder_address_is_refused_with_a_message()
	{
		ScreenManager.show<ScreenSendFeedback>(UISource.Invalid);
		GameFixture.frames(10);
		var screen = Assert.IsType<ScreenSendFeedback>(ScreenManager.get_active());
		// Inputs are keyed by GameObject name, so a renamed input makes the lookups below throw
		// KeyNotFoundException, and two inputs with the same name make ToDictionary throw.
		var inputs = screen.GetComponentsInChildren<UIInput>(true).ToDictionary(x => x.name);
		// The counter is read before any attempt, so the final equality proves that neither
		// refused case mailed anything, whatever earlier tests sent.
		int sent = ScreenSendFeedback.NumEmailSent;

		foreach (var (body, email) in new[] { ("<EMPTY>", "player@example.org"), ("The lion does not roar.", "user@mail.com") })
		{
			inputs["input_body"].value = body;
			inputs["input_subject"].value = "Lion";
			inputs["input_email"].value = email;
			screen.on_send_click();
			GameFixture.frames(5);
			Assert.IsType<PopupGenericMessage>(PopupManager.get_active());
			// Closing the popup here means the next pass's IsType check sees the popup raised by
			// that pass's own click.
			PopupManager.navigate_backwards();
			GameFixture.frames(5);
		}
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(sent, ScreenSendFeedback.NumEmailSent);
		ScreenManager.navigate_backwards();
		GameFixture.frames(10);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}

	[Fact]
	public void feedback_is_mailed_with_its_attachments()
	{
		// Files already there are remembered so that Except leaves only this send's mail; a
		// missing directory counts as empty.
		string[] before = Directory.Exists(MailServer.Mailbox) ? Directory.GetFiles(MailServer.Mailbox) : new string[0];
		ScreenManager.show<ScreenSendFeedback>(UISource.Invalid);
		GameFixture.frames(10);
		var screen = Assert.IsType<ScreenSendFeedback>(ScreenManager.get_active());
		var inputs = screen.GetComponentsInChildren<UIInput>(true).ToDictionary(x => x.name);
		inputs["input_body"].value = "The lion does not roar at night.";
		inputs["input_subject"].value = "Lion";
		inputs["input_email"].value = "player@example.org";
		screen.on_send_click();
		// Sending is not immediate, so the test polls up to 1500 frames for the screen to
		// deactivate.
		Assert.True(GameFixture.frames_until(() => !screen.gameObject.activeSelf, 1500), "the feedback screen did not close");
		Assert.IsType<ScreenMap>(ScreenManager.get_active());

		// Assert.Single fails if no new file appeared or if several did.
		string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(MailServer.Mailbox).Except(before)));
		// The typed subject "Lion" arrives behind the fixed "Zoo::PLAYER || " prefix.
		Assert.Contains("Subject: Zoo::PLAYER || Lion", mail);
		Assert.Contains("The lion does not roar at night.", mail);
		// Each of the player's files must appear as its own application/octet-stream part, named
		// after the file.
		foreach (string file in new[] { "ZooShare.sav", "ZooABV.json", "ZooABV.Cached.json", "ZooUserData.txt", "ZooErrors.txt" }) {
			Assert.Contains("Content-Type: application/octet-stream; name=" + file, mail);
		}
	}
}
