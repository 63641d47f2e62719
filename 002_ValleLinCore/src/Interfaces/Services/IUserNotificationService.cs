/*
 * Declares the current user's notification inbox. It can be read whole or unread only, up to 100
 * by default, and notifications can be marked read or acknowledged.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IUserNotificationService
    {
        UserNotificationInbox GetInbox(bool unreadOnly = false, int limit = 100);
        int GetUnreadCount();
        UserNotification MarkRead(long notificationId);
        UserNotification Acknowledge(long notificationId);
        /// <summary>
        /// Returns an int, unlike the single-item calls that return the updated notification.
        /// </summary>
        int MarkAllRead();
    }
}
