/*
 * Keeps a list of draft leases and reports the newest one whose draft is still dirty. Protect adds
 * a lease with a trimmed snapshot and returns a disposable that removes it. Clear drops every
 * lease. Changed is raised after each add, after Clear, and after a removal that found its lease.
 */
namespace ValleLin.Client.Workflows;

public sealed class DraftProtectionState
{
    private readonly object _gate = new();
    private readonly List<DraftLeaseEntry> _leases = [];

    public event Action? Changed;

    public DraftProtectionSnapshot? Current
    {
        get
        {
            lock (_gate)
            {
                // Scans newest-first, so later leases win: if A (dirty) is added and then B
                // (clean), Current returns A's snapshot.
                for (var index = _leases.Count - 1; index >= 0; index--)
                {
                    var lease = _leases[index];
                    if (IsDirtySafe(lease.IsDirty))
                    {
                        return lease.Snapshot;
                    }
                }

                return null;
            }
        }
    }

    public bool IsProtected => Current is not null;

    public IDisposable Protect(
        DraftProtectionKind kind,
        string title,
        string? entityType = null,
        string? entityKey = null,
        Func<bool>? isDirty = null)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            throw new ArgumentException("Draft title is required.", nameof(title));
        }

        var leaseId = Guid.NewGuid();
        lock (_gate)
        {
            _leases.Add(new DraftLeaseEntry(
                leaseId,
                new DraftProtectionSnapshot(
                    kind,
                    title.Trim(),
                    string.IsNullOrWhiteSpace(entityType) ? null : entityType.Trim(),
                    string.IsNullOrWhiteSpace(entityKey) ? null : entityKey.Trim()),
                isDirty));
        }

        // Raised after the lock is released, so handlers run without holding _gate.
        Changed?.Invoke();
        return new DraftLease(this, leaseId);
    }

    public void Clear()
    {
        lock (_gate)
        {
            _leases.Clear();
        }

        Changed?.Invoke();
    }

    private static bool IsDirtySafe(Func<bool>? isDirty)
    {
        try
        {
            // A missing callback counts as dirty, and so does one that throws.
            return isDirty?.Invoke() ?? true;
        }
        catch
        {
            return true;
        }
    }

    private void Release(Guid leaseId)
    {
        var removed = false;
        lock (_gate)
        {
            var index = _leases.FindIndex(lease => lease.LeaseId == leaseId);
            if (index >= 0)
            {
                _leases.RemoveAt(index);
                removed = true;
            }
        }

        // A lease already gone, such as one disposed after Clear, raises no Changed.
        if (removed)
        {
            Changed?.Invoke();
        }
    }

    private sealed record DraftLeaseEntry(
        Guid LeaseId,
        DraftProtectionSnapshot Snapshot,
        Func<bool>? IsDirty);

    private sealed class DraftLease : IDisposable
    {
        private readonly Guid _leaseId;
        private DraftProtectionState? _owner;

        public DraftLease(DraftProtectionState owner, Guid leaseId)
        {
            _leaseId = leaseId;
            _owner = owner;
        }

        public void Dispose()
        {
            // Swapping the owner to null makes repeated or concurrent Dispose calls release the
            // lease only once.
            Interlocked.Exchange(ref _owner, null)?.Release(_leaseId);
        }
    }
}
