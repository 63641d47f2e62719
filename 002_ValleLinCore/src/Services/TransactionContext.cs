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
    /// The context of this process's session: the server knows the user from the bearer token,
    /// so only the device is named here.
    /// </summary>
    public static TransactionContext FromSession() => new() { DeviceId = Environment.MachineName };
}

/// <summary>Response of the transfer verbs.</summary>
public sealed class TransferResult { }

/// <summary>Filter for reading inventory transactions.</summary>
public sealed class TransactionQuery { }
