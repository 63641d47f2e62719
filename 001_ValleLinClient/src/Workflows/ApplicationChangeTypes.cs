namespace ValleLin.Client.Workflows;

/// <summary>
/// The area of the application a change belongs to.
/// </summary>
public enum ApplicationChangeScope
{
    Items,
    Inventory,
    Production,
    Purchasing,
    Sales,
    Settings
}

public enum ApplicationChangeOperation
{
    Created,
    Updated,
    Deleted
}

/// <summary>
/// State of the live-change connection; the hub starts Offline.
/// </summary>
public enum ApplicationChangeTransportState
{
    Offline,
    Connecting,
    Online
}

public sealed record ApplicationChangeTransportStatus(
    ApplicationChangeTransportState State,
    DateTimeOffset ChangedUtc,
    string? Detail = null);

/// <summary>
/// The kind of unsaved draft a DraftProtectionState lease guards.
/// </summary>
public enum DraftProtectionKind
{
    Record,
    Document,
    Settings
}
