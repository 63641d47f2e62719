/*
 * Relays application change notifications to subscribers and tracks the current transport status.
 * Publish drops repeats by change id and by scope plus trimmed reference id, remembering at most
 * 2048 of each in arrival order. Both sets and the status are guarded by one lock. Handlers run
 * after the lock is released, each inside its own try block.
 */
namespace ValleLin.Client.Workflows;

public sealed class ApplicationChangeHub
{
    /// <summary>
    /// Applies to each memory separately: queuing a 2049th id evicts the oldest, which could then
    /// be published again.
    /// </summary>
    private const int RecentChangeLimit = 2048;
    private readonly object _gate = new();
    /// <summary>
    /// The queue keeps arrival order for eviction and the set gives fast lookup, so every add and
    /// remove must touch both.
    /// </summary>
    private readonly Queue<Guid> _recentChangeOrder = new();
    private readonly HashSet<Guid> _recentChangeIds = [];
    private readonly Queue<ChangeReference> _recentReferenceOrder = new();
    private readonly HashSet<ChangeReference> _recentReferences = [];
    /// <summary>
    /// Starts as Offline, stamped with the hub's construction time.
    /// </summary>
    private ApplicationChangeTransportStatus _transportStatus =
        new(ApplicationChangeTransportState.Offline, DateTimeOffset.UtcNow);

    public event Action<ApplicationChangeNotification>? Changed;
    public event Action<ApplicationChangeTransportStatus>? TransportStateChanged;

    public ApplicationChangeTransportStatus TransportStatus
    {
        get
        {
            lock (_gate)
            {
                return _transportStatus;
            }
        }
    }

    public void SetTransportState(ApplicationChangeTransportState state, string? detail = null)
    {
        ApplicationChangeTransportStatus status;
        // Blank detail becomes null and other detail is trimmed, so " lost " and "lost" compare
        // equal below.
        detail = string.IsNullOrWhiteSpace(detail) ? null : detail.Trim();
        lock (_gate)
        {
            // An unchanged state and detail keeps the old timestamp and raises no event.
            if (_transportStatus.State == state && string.Equals(_transportStatus.Detail, detail, StringComparison.Ordinal))
            {
                return;
            }

            status = new ApplicationChangeTransportStatus(
                state,
                DateTimeOffset.UtcNow,
                detail);
            _transportStatus = status;
        }

        // Uses the status captured inside the lock, so a concurrent change cannot alter what these
        // handlers receive.
        foreach (var handler in TransportStateChanged?.GetInvocationList().Cast<Action<ApplicationChangeTransportStatus>>()
                     ?? Enumerable.Empty<Action<ApplicationChangeTransportStatus>>())
        {
            try
            {
                handler(status);
            }
            catch
            {
                // A broken handler must not break the other subscribers.
            }
        }
    }

    public bool Publish(ApplicationChangeNotification notification)
    {
        ArgumentNullException.ThrowIfNull(notification);

        var changeId = notification.ChangeId;
        // Keying on scope as well as id keeps equal ids in different scopes apart, and blank ids
        // get no key.
        var referenceKey = string.IsNullOrWhiteSpace(notification.ReferenceId)
            ? (ChangeReference?)null
            : new ChangeReference(notification.Scope, notification.ReferenceId.Trim());
        // A notification with neither key skips deduplication and is always broadcast.
        if (changeId.HasValue || referenceKey.HasValue)
        {
            lock (_gate)
            {
                // A match on either key rejects the whole notification, and its other key is not
                // recorded.
                if (changeId is { } id && _recentChangeIds.Contains(id))
                {
                    return false;
                }

                if (referenceKey is { } reference && _recentReferences.Contains(reference))
                {
                    return false;
                }

                if (changeId is { } publishedChangeId)
                {
                    _recentChangeIds.Add(publishedChangeId);
                    _recentChangeOrder.Enqueue(publishedChangeId);
                }
                // With 2049 ids queued, one pass dequeues the oldest and removes it from the set.
                while (_recentChangeOrder.Count > RecentChangeLimit)
                {
                    _recentChangeIds.Remove(_recentChangeOrder.Dequeue());
                }

                if (referenceKey is { } publishedReference)
                {
                    _recentReferences.Add(publishedReference);
                    _recentReferenceOrder.Enqueue(publishedReference);
                }
                while (_recentReferenceOrder.Count > RecentChangeLimit)
                {
                    _recentReferences.Remove(_recentReferenceOrder.Dequeue());
                }
            }
        }

        foreach (var handler in Changed?.GetInvocationList().Cast<Action<ApplicationChangeNotification>>()
                     ?? Enumerable.Empty<Action<ApplicationChangeNotification>>())
        {
            try
            {
                handler(notification);
            }
            catch
            {
                // A broken page subscriber must not break broadcast.
            }
        }

        // True means the notification was accepted, even when there are no handlers or some threw.
        return true;
    }

    private readonly record struct ChangeReference(
        ApplicationChangeScope Scope,
        string ReferenceId);
}
