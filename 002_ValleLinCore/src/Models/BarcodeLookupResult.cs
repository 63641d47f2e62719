/*
 * Result of a barcode lookup: a success flag, an optional error message and a list of candidate
 * products, each with optional name, brand, unit size and unit, category and raw source text.
 * Candidates starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Models;

public class BarcodeLookupResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public List<BarcodeLookupCandidate> Candidates { get; set; } = new();
}

public class BarcodeLookupCandidate
{
    public string? Name { get; set; }
    public string? Brand { get; set; }
    public decimal? UnitSize { get; set; }
    public string? UnitSizeUom { get; set; }
    public string? Category { get; set; }
    public string? RawSource { get; set; }
}
