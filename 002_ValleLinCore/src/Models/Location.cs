namespace ValleLin.Core.Models;

/// <summary>
/// A storage location. EffectiveStorageClass is the storage class it has after inheritance.
/// </summary>
public class Location
{
    public int LocationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? LocationType { get; set; }
    public int? ParentLocationId { get; set; }
    public bool InheritEnvironment { get; set; }
    public decimal? TargetTempF { get; set; }
    public decimal? TempToleranceF { get; set; }
    public string? OperationalRole { get; set; }
    public string EffectiveStorageClass { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
}

/// <summary>
/// A bin inside a location; each location has one default bin.
/// </summary>
public class LocationBin
{
    public int BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
}

public class LocationType { }

/// <summary>
/// A production line and the location it sits in.
/// </summary>
public class ProductionLine
{
    public int ProductionLineId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int? ParentLocationId { get; set; }
    public string ParentLocationName { get; set; } = string.Empty;
    public string ParentLocationPath { get; set; } = string.Empty;
}

public class Site
{
    public int SiteId { get; set; }
}
