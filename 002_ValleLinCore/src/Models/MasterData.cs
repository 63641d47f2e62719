/*
 * Master data model types. All but OverheadRate declare no members, and OverheadRate links a rate
 * to its cost center by id.
 */
namespace ValleLin.Core.Models;

public class Customer { }

public class Employee { }

public class CostCenter { }

/// <summary>An overhead rate of a cost center.</summary>
public class OverheadRate
{
    public int CostCenterId { get; set; }
}

public class LaborEntry { }

public class ContainerTypeDefinition { }

public class VendorContact { }

public class UpcItemData { }

public class PoStatusHistory { }

public class SoStatusHistory { }
