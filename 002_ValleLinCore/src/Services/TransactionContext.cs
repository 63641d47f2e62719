namespace ValleLin.Core.Services;

/// <summary>
/// Who and which device a stock movement comes from: the User &amp; Device block of
/// InventoryTransaction.
/// </summary>
public sealed class TransactionContext
{
    public int? UserId { get; set; }
    public string? Username { get; set; }
    public string? DeviceId { get; set; }
    public string? ClientType { get; set; }  // "Web" or "MAUI"
    public string? ClientIpAddress { get; set; }
    public string? SessionId { get; set; }

    /// <summary>
    /// The signed-in session's context for this process; null until the session sets it.
    /// </summary>
    public static TransactionContext? Current { get; set; }

    /// <summary>
    /// The session's context, or one naming only this device when no session has set it.
    /// </summary>
    public static TransactionContext FromSession() =>
        Current ?? new TransactionContext { DeviceId = Environment.MachineName };
}

/// <summary>Response of the transfer verbs.</summary>
public sealed class TransferResult { }

/// <summary>Filter for reading inventory transactions.</summary>
public sealed class TransactionQuery { }
