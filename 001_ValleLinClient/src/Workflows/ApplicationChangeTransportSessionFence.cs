/*
 * Tracks the signed-in user and credential identity and raises a revision number whenever either
 * changes. Callers keep the returned session and later pass it to IsCurrent to find out whether it
 * has gone stale.
 */
namespace ValleLin.Client.Workflows;

/// <summary>
/// Separates the opaque application transport cookie from every authenticated actor, credential fingerprint, and live connection.
/// </summary>
public sealed class ApplicationChangeTransportSessionFence
{
    private readonly object _gate = new();
    private long _revision;
    private int? _userId;
    private string? _credentialIdentity;
    private bool _initialized;

    public ApplicationChangeTransportSession Observe(int? userId, string? credentialIdentity)
    {
        // Null or non-positive ids count as signed out, and the credential is then dropped, so all
        // signed-out states compare equal.
        var signedInUserId = userId is > 0 ? userId : null;
        var credential = string.IsNullOrWhiteSpace(credentialIdentity) ? null : credentialIdentity;
        if (!signedInUserId.HasValue)
        {
            credential = null;
        }

        lock (_gate)
        {
            // The first call always bumps the revision, so revision 0 from Current before any
            // Observe never passes IsCurrent. Example: Observe(5,"a") gives revision 1, repeating
            // it keeps 1, and Observe(5,"b") gives 2, making the first session stale.
            if (!_initialized || _userId != signedInUserId || !string.Equals(_credentialIdentity, credential, StringComparison.Ordinal))
            {
                _initialized = true;
                _userId = signedInUserId;
                _credentialIdentity = credential;
                _revision++;
            }

            return new ApplicationChangeTransportSession(_revision, _userId);
        }
    }

    public ApplicationChangeTransportSession Current
    {
        get
        {
            lock (_gate)
            {
                return new ApplicationChangeTransportSession(_revision, _userId);
            }
        }
    }

    public bool IsCurrent(ApplicationChangeTransportSession session)
    {
        lock (_gate)
        {
            // A session is current only if both the revision and the user match the latest
            // observation.
            return _initialized && session.Revision == _revision && session.UserId == _userId;
        }
    }
}
