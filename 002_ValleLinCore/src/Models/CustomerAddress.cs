namespace ValleLin.Core.Models;

/// <summary>
/// An address attached to a customer. A customer may have several addresses,
/// with one flagged as the default.
/// </summary>
public class CustomerAddress
{
    public int        AddressId            { get; set; }
    public int        CustomerId           { get; set; }

    public string?    Label                { get; set; }   // e.g. "Main Office", "Warehouse"
    public string?    Address              { get; set; }   // street address
    public string?    City                 { get; set; }
    public string?    State                { get; set; }
    public string?    Zip                  { get; set; }
    public string?    ContactName          { get; set; }
    public string?    Phone                { get; set; }
    public string?    DeliveryInstructions { get; set; }

    public bool       IsDefault            { get; set; }
    public bool       IsActive             { get; set; } = true;

    /// <summary>Combined single-line display string for grids and pickers.</summary>
    public string DisplayLine
        => string.Join(", ", new[] { Label, Address, City, State, Zip }
                                 .Where(s => !string.IsNullOrWhiteSpace(s)));
}
