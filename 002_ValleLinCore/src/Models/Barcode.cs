/*
 * Two data classes: a barcode tied to one item, with a quantity per scan (default 1), a unit code
 * (default "EA") and a label size in millimetres (default 50 by 20); and a candidate product match
 * from a named provider, with an optional score and raw JSON.
 */
namespace ValleLin.Core.Models;

public class Barcode
{
    /// <summary>
    /// null! only silences nullable warnings; the value stays null until a caller sets it.
    /// </summary>
    public string BarcodeValue { get; set; } = null!;
    public int ItemId { get; set; }
    public decimal QtyPerScan { get; set; } = 1m;
    public string UomCode { get; set; } = "EA";
    public string? Description { get; set; }

    public decimal RenderWidthMm { get; set; } = 50;
    public decimal RenderHeightMm { get; set; } = 20;
}

public class BarcodeCandidate
{
    public int CandidateId { get; set; }
    public string BarcodeValue { get; set; } = null!;
    public string Provider { get; set; } = null!;
    public string? ProviderProductId { get; set; }
    public string? Name { get; set; }
    public string? Brand { get; set; }
    public string? SizeText { get; set; }
    public decimal? Score { get; set; }
    public string? RawJson { get; set; }
}
