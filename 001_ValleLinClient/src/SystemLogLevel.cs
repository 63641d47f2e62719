namespace ValleLin.Client;

/// <summary>
/// Severity of a SystemLogEntry; Confirm and Error are never filtered out.
/// </summary>
public enum SystemLogLevel
{
    Debug,
    Info,
    Confirm,
    Warn,
    Error
}
