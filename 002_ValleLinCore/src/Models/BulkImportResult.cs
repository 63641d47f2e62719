namespace ValleLin.Core.Models;

/// <summary>
/// Result returned from a bin bulk-import upload.
/// </summary>
public class BulkImportResult
{
    /// <summary>
    /// Kept separately from Errors, so counts and list length are set independently.
    /// </summary>
    public int SuccessCount { get; set; }
    public int ErrorCount { get; set; }
    public List<BulkImportError> Errors { get; set; } = new();
}

public class BulkImportError
{
    public int Row { get; set; }
    public string? ItemCode { get; set; }
    public string? Message { get; set; }
}
