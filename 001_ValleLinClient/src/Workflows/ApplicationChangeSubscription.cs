/*
 * Subscribes to the hub's Changed event, filters notifications with the accepts predicate and
 * debounces accepted ones before calling refresh. Each accepted notification cancels the earlier
 * attempt's token and starts a new delayed attempt, so a burst within the delay window ends in one
 * refresh with the latest notification. The gate lock guards the pending token source and the
 * disposed flag, which the event handler, the background attempt and Dispose all share. Dispose
 * cancels any pending attempt and unsubscribes.
 */
namespace ValleLin.Client.Workflows;

/// <summary>
/// Bounded subscription helper for small pages that need invalidation but do not already own one.
/// </summary>
public sealed class ApplicationChangeSubscription : IDisposable
{
    private readonly ApplicationChangeHub _hub;
    private readonly Func<ApplicationChangeNotification, bool> _accepts;
    private readonly Func<ApplicationChangeNotification, CancellationToken, Task> _refresh;
    private readonly TimeSpan _debounce;
    private readonly object _gate = new();
    private CancellationTokenSource? _pending;
    private bool _disposed;

    public ApplicationChangeSubscription(
        ApplicationChangeHub hub,
        Func<ApplicationChangeNotification, bool> accepts,
        Func<ApplicationChangeNotification, CancellationToken, Task> refresh,
        TimeSpan? debounce = null)
    {
        _hub = hub ?? throw new ArgumentNullException(nameof(hub));
        _accepts = accepts ?? throw new ArgumentNullException(nameof(accepts));
        _refresh = refresh ?? throw new ArgumentNullException(nameof(refresh));
        // Defaults to 150 ms; zero is allowed and makes the refresh run with no delay.
        _debounce = debounce ?? TimeSpan.FromMilliseconds(150);
        if (_debounce < TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(debounce));
        }

        _hub.Changed += OnChanged;
    }

    private void OnChanged(ApplicationChangeNotification notification)
    {
        // Unlocked early exit; the flag is checked again under the lock because Dispose may run in
        // between.
        if (_disposed || !_accepts(notification))
        {
            return;
        }

        CancellationTokenSource owner;
        lock (_gate)
        {
            if (_disposed)
            {
                return;
            }

            // Cancelling the previous source ends its delay early, or signals its in-flight
            // refresh, so the older attempt is dropped.
            _pending?.Cancel();
            _pending?.Dispose();
            owner = new CancellationTokenSource();
            _pending = owner;
        }

        // Not awaited; RefreshAfterDelay catches its own failures, so nothing escapes to the event
        // raiser.
        _ = RefreshAfterDelay(notification, owner);
    }

    private async Task RefreshAfterDelay(
        ApplicationChangeNotification notification,
        CancellationTokenSource owner)
    {
        try
        {
            if (_debounce > TimeSpan.Zero)
            {
                await Task.Delay(_debounce, owner.Token).ConfigureAwait(false);
            }

            await _refresh(notification, owner.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (owner.IsCancellationRequested)
        {
            // A newer event coalesced this attempt.
        }
        catch
        {
            // The page owns visible error reporting.
        }
        finally
        {
            lock (_gate)
            {
                // Clears the slot only when no newer attempt has replaced it, so a finishing older
                // attempt cannot drop a newer pending source.
                if (ReferenceEquals(_pending, owner))
                {
                    _pending = null;
                }
            }

            owner.Dispose();
        }
    }

    public void Dispose()
    {
        lock (_gate)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _pending?.Cancel();
            _pending?.Dispose();
            _pending = null;
        }

        // Unsubscribing outside the lock; the disposed flag already stops late events.
        _hub.Changed -= OnChanged;
    }
}
