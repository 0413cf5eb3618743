using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Send feedback: the screen checks what the player typed before it mails anything.</summary>
[Collection("Game")]
public class FeedbackTests
{
	[Fact]
	public void feedback_without_a_body_or_with_the_placeholder_address_is_refused_with_a_message()
	{
		ScreenManager.show<ScreenSendFeedback>(UISource.Invalid);
		GameFixture.frames(10);
		var screen = Assert.IsType<ScreenSendFeedback>(ScreenManager.get_active());
		var inputs = screen.GetComponentsInChildren<UIInput>(true).ToDictionary(x => x.name);
		int sent = ScreenSendFeedback.NumEmailSent;

		foreach (var (body, email) in new[] { ("<EMPTY>", "player@example.org"), ("The lion does not roar.", "user@mail.com") })
		{
			inputs["input_body"].value = body;
			inputs["input_subject"].value = "Lion";
			inputs["input_email"].value = email;
			screen.on_send_click();
			GameFixture.frames(5);
			Assert.IsType<PopupGenericMessage>(PopupManager.get_active());
			PopupManager.navigate_backwards();
			GameFixture.frames(5);
		}
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(sent, ScreenSendFeedback.NumEmailSent);
		ScreenManager.navigate_backwards();
		GameFixture.frames(10);
		Assert.IsType<ScreenMap>(ScreenManager.get_active());
	}
}
