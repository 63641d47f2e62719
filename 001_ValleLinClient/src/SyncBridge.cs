namespace ValleLin.Client;

/// <summary>
/// Runs async work to its end from sync code. The work starts on the thread pool, so it never
/// waits for a UI synchronization context the caller is blocking; the original exception is
/// rethrown, not an AggregateException.
/// </summary>
public static class SyncBridge
{
    public static T Run<T>(Func<Task<T>> work) => Task.Run(work).GetAwaiter().GetResult();
}
