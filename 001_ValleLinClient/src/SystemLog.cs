namespace ValleLin.Client;

public sealed class SystemLogEntry
{
    public DateTime TimestampUtc { get; set; } = DateTime.UtcNow;
    public SystemLogLevel Level { get; set; } = SystemLogLevel.Info;
    public string Source { get; set; } = "";
    public string Message { get; set; } = "";

    public override string ToString()
    {
        var local = TimestampUtc.ToLocalTime();
        var src = string.IsNullOrWhiteSpace(Source) ? "" : $"[{Source}] ";
        // Shown in local time, padded to seven characters for the level so messages line up; the
        // date is left out.
        return $"{local:HH:mm:ss} {Level,-7} {src}{Message}";
    }
}

public sealed class SystemLogService
{
    private readonly object _lock = new();
    private readonly LinkedList<SystemLogEntry> _entries = new();
    private readonly int _maxEntries;

    public event Action<SystemLogEntry>? EntryAdded;
    public string? DumpFilePath { get; set; }

    /// <summary>
    /// Visibility of each severity bucket. The Settings > Logs console filters its
    /// list with this set; debug/notes/warnings can be hidden individually.
    /// Confirm and Error severities are always visible (see <see cref="IsVisible"/>).
    /// </summary>
    public bool ShowDebug { get; set; } = true;
    public bool ShowInfo { get; set; } = true;      // Note / information messages
    public bool ShowWarn { get; set; } = true;      // Warnings

    /// <summary>
    /// Raised by <see cref="NotifyFiltersChanged"/> after a visibility setting changes.
    /// Lets the Logs console re-filter its already-loaded list.
    /// </summary>
    public event Action? FiltersChanged;

    public void NotifyFiltersChanged() => FiltersChanged?.Invoke();

    /// <summary>Whether an entry of the given severity passes the current visibility filters.</summary>
    public bool IsVisible(SystemLogLevel level) => level switch
    {
        SystemLogLevel.Debug => ShowDebug,
        SystemLogLevel.Info => ShowInfo,
        SystemLogLevel.Warn => ShowWarn,
        SystemLogLevel.Confirm => true,   // confirmations/successes are never filtered out
        SystemLogLevel.Error => true,     // errors are never filtered out
        _ => true,
    };

    public SystemLogService(int maxEntries = 600)
    {
        // Capacity is never below 50, so a request for 10 still keeps 50 entries.
        _maxEntries = Math.Max(50, maxEntries);
    }

    public void Debug(string message, string? source = null) => Add(SystemLogLevel.Debug, message, source);
    public void Info(string message, string? source = null) => Add(SystemLogLevel.Info, message, source);
    public void Confirm(string message, string? source = null) => Add(SystemLogLevel.Confirm, message, source);
    public void Warn(string message, string? source = null) => Add(SystemLogLevel.Warn, message, source);
    public void Error(string message, string? source = null) => Add(SystemLogLevel.Error, message, source);

    public void Add(SystemLogLevel level, string message, string? source = null)
    {
        // Blank messages are dropped, not logged as empty lines.
        if (string.IsNullOrWhiteSpace(message)) return;
        var entry = new SystemLogEntry
        {
            TimestampUtc = DateTime.UtcNow,
            Level = level,
            Source = source ?? "",
            Message = message.Trim()
        };
        lock (_lock)
        {
            // Oldest entries are removed first once the cap is passed, so the list keeps only the
            // newest entries.
            _entries.AddLast(entry);
            while (_entries.Count > _maxEntries) _entries.RemoveFirst();
        }

        // Raised outside the lock on the adding thread; a handler updating UI must marshal itself.
        EntryAdded?.Invoke(entry);
        // The path is read once, so a change from another thread does not affect this write
        // midway.
        var dump = DumpFilePath;
        if (dump != null)
        {
            // Write failures are swallowed so a bad dump path never stops logging.
            try { File.AppendAllText(dump, entry.ToString() + Environment.NewLine); } catch { }
        }
    }

    public List<SystemLogEntry> GetSnapshot()
    {
        // Returns a copy, so callers can enumerate while other threads keep adding.
        lock (_lock) return _entries.ToList();
    }

    public void Clear()
    {
        lock (_lock) _entries.Clear();
    }
}
