/// <summary>
/// Popup with no behaviour beyond PopupBase, opened by PopupNotificationsReminder when
/// notifications are declined.
/// </summary>
public class PopupNotificationsDeclined : PopupBase
{
}
