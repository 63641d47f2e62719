/*
 * The current user's notification inbox, holding an unread count and a list of notifications, each
 * with a time, title, message, category and severity as text. UnreadCount is a stored value, not
 * counted from the list.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// Current user's durable notification inbox.
    /// </summary>
    public sealed class UserNotificationInbox
    {
        public int UnreadCount { get; set; }

        public List<UserNotification> Notifications { get; set; } = new();
    }

    public sealed class UserNotification
    {
        public DateTime CreatedUtc { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string Severity { get; set; } = string.Empty;
    }
}
