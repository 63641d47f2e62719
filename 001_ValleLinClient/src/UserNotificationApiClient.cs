/*
 * Serves the notification inbox through reads of the inbox and the unread count, and through POSTs
 * with empty bodies that mark one notification read or acknowledged, or mark all of them read.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// The signed-in user's notification inbox.
/// </summary>
public class UserNotificationApiClient : ApiClientBase, IUserNotificationService
{
    public UserNotificationApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// The flag is written as lowercase true or false, which bool.ToString would not give; the
    /// tests match unreadOnly=true&amp;limit=1.
    /// </summary>
    public UserNotificationInbox GetInbox(bool unreadOnly = false, int limit = 100) =>
        GetStrict<UserNotificationInbox>($"api/notifications/inbox?unreadOnly={(unreadOnly ? "true" : "false")}&limit={limit}");

    public int GetUnreadCount() => Get<int>("api/notifications/unread-count");

    public UserNotification MarkRead(long notificationId) =>
        PostReturn<object, UserNotification>($"api/notifications/{notificationId}/read", new { });

    public UserNotification Acknowledge(long notificationId) =>
        PostReturn<object, UserNotification>($"api/notifications/{notificationId}/acknowledge", new { });

    public int MarkAllRead() => PostReturn<object, int>("api/notifications/read-all", new { });
}
