/*
 * Defines the result shapes returned by inventory and production commands, the item master,
 * availability, lot, nutrition and vendor-offer records, and one piece of logic,
 * ItemInheritanceResolver. ResolveList indexes the given items by code, case-insensitively, and
 * finds each item's parent among them or through an optional callback. Resolve then copies the
 * child and fills its blank settings from that parent, but only when the parent is marked generic.
 * The input items are never modified, because every resolved item starts from a Clone. Inheritance
 * goes one level only: a parent's own blanks are not first filled from its parent.
 */
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

/// <summary>
/// One movement of quantity from a source lot to a destination lot, identified by a pair of
/// outbound and inbound transaction ids; the production order fields are nullable, and
/// ProductionCustodyAction defaults to an empty string rather than null.
/// </summary>
public sealed class ManualInventoryTransferAllocationResult
{
    public int SourceLotId { get; set; }

    public int DestinationLotId { get; set; }

    public decimal TransferredQuantity { get; set; }

    public Guid OutboundTransactionId { get; set; }

    public Guid InboundTransactionId { get; set; }

    public int? ProductionOrderId { get; set; }

    public int? ProductionOrderLineId { get; set; }

    public string ProductionCustodyAction { get; set; } = string.Empty;
}

/// <summary>
/// Reports a lot split: the new child lot's id and Guid, the quantity moved, what the source lot
/// still holds, and the version each lot carries afterwards.
/// </summary>
public sealed class SplitInventoryLotResult : InventoryIdempotentCommandResult
{
    public int SourceLotId { get; set; }

    public int ChildLotId { get; set; }

    public Guid ChildLotGuid { get; set; }

    public decimal SplitQuantity { get; set; }

    public decimal SourceQuantityRemaining { get; set; }

    public int SourceLotVersion { get; set; }

    public int ChildLotVersion { get; set; }
}

/// <summary>
/// Reports a merge into one surviving lot; AbsorbedLotIds lists the other lots whose quantity,
/// totalled in MergedQuantity, was folded into it.
/// </summary>
public sealed class MergeInventoryLotsResult : InventoryIdempotentCommandResult
{
    public int SurvivorLotId { get; set; }

    public int SurvivorLotVersion { get; set; }

    public decimal MergedQuantity { get; set; }

    public decimal SurvivorQuantity { get; set; }

    public List<int> AbsorbedLotIds { get; set; } = [];
}

/// <summary>
/// Carries both the previous and the new best-by date, either of which may be null, with the lot's
/// version after the update.
/// </summary>
public sealed class UpdateLotBestByResult : InventoryIdempotentCommandResult
{
    public int LotId { get; set; }

    public int LotVersion { get; set; }

    public DateOnly? PreviousBestByDate { get; set; }

    public DateOnly? BestByDate { get; set; }

    public decimal AffectedQuantity { get; set; }
}

public sealed class ManualInventoryReceiptResult : InventoryIdempotentCommandResult
{
    public List<ManualInventoryReceiptLineResult> Lines { get; set; } = [];
}

public sealed class ManualInventoryReceiptLineResult
{
    public int LineNumber { get; set; }

    public int ItemId { get; set; }

    public int LotId { get; set; }

    public decimal QuantityReceived { get; set; }
}

/// <summary>
/// Applies one quality status, named by id and name, to a set of lots; each affected lot is
/// reported in ChangedLots.
/// </summary>
public sealed class ChangeLotQualityStatusesResult : InventoryIdempotentCommandResult
{
    public int QualityStatusId { get; set; }

    public string QualityStatusName { get; set; } = "";

    public List<ChangedLotQualityStatusResult> ChangedLots { get; set; } = [];
}

/// <summary>
/// For one lot, WasPartitioned together with SourceLotId and SourceQuantityRemaining describes
/// whether only part of a source lot was given the new status; ConsolidatedLotIds defaults to
/// empty.
/// </summary>
public sealed class ChangedLotQualityStatusResult
{
    public int LotId { get; set; }

    public int LotVersion { get; set; }

    public decimal AffectedQuantity { get; set; }

    public int SourceLotId { get; set; }

    public decimal SourceQuantityRemaining { get; set; }

    public bool WasPartitioned { get; set; }

    public List<int> ConsolidatedLotIds { get; set; } = [];
}

/// <summary>
/// Per-line receipt results for one purchase order, including the quantity still outstanding on
/// each line after this receipt.
/// </summary>
public sealed class PurchaseOrderReceiptResult : InventoryWorkflowCommandResult
{
    public int PurchaseOrderId { get; set; }

    public List<PurchaseOrderReceiptLineResult> Lines { get; set; } = [];
}

public sealed class PurchaseOrderReceiptLineResult
{
    public int PurchaseOrderLineId { get; set; }

    public int LotId { get; set; }

    public decimal QuantityReceived { get; set; }

    public decimal QuantityOutstanding { get; set; }
}

public sealed class ProductionMaterialIssueResult : InventoryWorkflowCommandResult
{
    public int ProductionOrderId { get; set; }

    public List<ProductionMaterialIssueLineResult> Lines { get; set; } = [];
}

public sealed class StageProductionMaterialsResult : InventoryWorkflowCommandResult
{
    public int ProductionOrderId { get; set; }

    public List<StageProductionMaterialLineResult> Lines { get; set; } = [];
}

/// <summary>
/// One order line's staged material: the destination location and optional bin, the total moved,
/// and the lot-level transfers that make it up in Allocations.
/// </summary>
public sealed class StageProductionMaterialLineResult
{
    public int ProductionOrderLineId { get; set; }

    public int ItemId { get; set; }

    public int ToLocationId { get; set; }

    public int? ToBinId { get; set; }

    public decimal TransferredQuantity { get; set; }

    public string UomCode { get; set; } = string.Empty;

    public List<ManualInventoryTransferAllocationResult> Allocations { get; set; } = [];
}

/// <summary>
/// ExecutionStatus starts as the string "Idle" when not set; the lists default to empty, so callers
/// can enumerate them without null checks.
/// </summary>
public sealed class ProductionRunTransitionResult : InventoryWorkflowCommandResult
{
    public int ProductionOrderId { get; set; }

    public string ExecutionStatus { get; set; } = "Idle";

    public Guid? SourceScopeToken { get; set; }

    public decimal ReportedOutputQuantity { get; set; }

    public int ReleasedCommitmentCount { get; set; }

    public List<string> Warnings { get; set; } = [];

    public List<ProductionLoadedMaterialResult> LoadedMaterials { get; set; } = [];

    public List<ProductionMaterialIssueLineResult> ReconciledIssueLines { get; set; } = [];

    public List<ReturnedProductionLoadedMaterialResult> ReturnedMaterials { get; set; } = [];
}

/// <summary>
/// A material loaded for a production order, linking the source lot to the loaded lot, with its
/// origin location or bin, its production zone location, and the loaded and remaining quantities.
/// </summary>
public sealed class ProductionLoadedMaterialResult
{
    public int LoadedMaterialId { get; set; }

    public int ProductionOrderLineId { get; set; }

    public int ItemId { get; set; }

    public int SourceLotId { get; set; }

    public int LoadedLotId { get; set; }

    public int OriginLocationId { get; set; }

    public int? OriginBinId { get; set; }

    public int ProductionZoneLocationId { get; set; }

    public decimal LoadedQuantity { get; set; }

    public decimal RemainingQuantity { get; set; }

    public string UomCode { get; set; } = string.Empty;
}

public sealed class ReturnProductionLoadedMaterialsResult : InventoryWorkflowCommandResult
{
    public int ProductionOrderId { get; set; }

    public List<ReturnedProductionLoadedMaterialResult> Materials { get; set; } = [];
}

/// <summary>
/// One loaded material sent back, with the lot it left and the lot, location and optional bin it
/// returned into.
/// </summary>
public sealed class ReturnedProductionLoadedMaterialResult
{
    public int LoadedMaterialId { get; set; }

    public int LoadedLotId { get; set; }

    public int DestinationLotId { get; set; }

    public int DestinationLocationId { get; set; }

    public int? DestinationBinId { get; set; }

    public decimal ReturnedQuantity { get; set; }

    public string UomCode { get; set; } = string.Empty;
}

public sealed class ProductionMaterialIssueLineResult
{
    public int ProductionOrderLineId { get; set; }

    public decimal IssuedQuantity { get; set; }

    public decimal RemainingQuantity { get; set; }

    public List<LotConsumption> ConsumptionDetails { get; set; } = [];
}

/// <summary>
/// Completion totals for the order's output lot, plus any lines issued automatically as part of
/// completion.
/// </summary>
public sealed class ProductionCompletionResult : InventoryWorkflowCommandResult
{
    public int ProductionOrderId { get; set; }

    public int OutputLotId { get; set; }

    public decimal CompletedQuantity { get; set; }

    public decimal RejectedQuantity { get; set; }

    public decimal StoredQuantity { get; set; }

    public List<ProductionMaterialIssueLineResult> AutoIssuedLines { get; set; } = [];
}

/// <summary>
/// Item master record; ItemCode and Name carry Required attributes that reject empty strings, but
/// they are only enforced where data-annotation validation is run.
/// </summary>
public class Item
{
    public int ItemId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "ItemCode is required.")]
    public string ItemCode { get; set; } = null!;

    [Required(AllowEmptyStrings = false, ErrorMessage = "Name is required.")]
    public string Name { get; set; } = null!;

    /// <summary>
    /// When set, names another item's code; ItemInheritanceResolver trims it and matches it
    /// case-insensitively, and uses the match only if that item is generic.
    /// </summary>
    public string? ParentItemCode { get; set; }

    public string? Barcode { get; set; }
    public string? Description { get; set; }
    public string? Brand { get; set; }
    public string? Category { get; set; }

    public string? ImageUrl { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsFinishedGood { get; set; }
    /// <summary>
    /// A generic item is the only kind whose settings ItemInheritanceResolver passes down to
    /// children.
    /// </summary>
    public bool IsGeneric { get; set; }
    public bool IsConsumable { get; set; }

    public string? Notes { get; set; }

    public int? DefaultLocationId { get; set; }
    public decimal MinStockLevel { get; set; }
    public decimal MaxStockLevel { get; set; }
    public string? DefaultUomCode { get; set; }
    public string? ContainerType { get; set; }
    public decimal? StandardCost { get; set; }
    public decimal EffectivePurchasePrice { get; set; }
    public int? EffectivePurchaseVendorId { get; set; }
    public int? EffectivePurchaseOfferId { get; set; }
    public string? EffectivePurchaseMethod { get; set; }
    /// <summary>
    /// Clamps a zero or negative effective price to 0; for example, -3 shows as 0 and 4.5 shows as
    /// 4.5.
    /// </summary>
    public decimal DisplayPurchasePrice =>
        EffectivePurchasePrice > 0
            ? EffectivePurchasePrice
            : 0m;

    public int? DefaultShelfLifeDays { get; set; }
    public decimal? DefaultUnitSize { get; set; }
    public string? DefaultUnitSizeUom { get; set; }
    public int? QuantityPrecision { get; set; }
    public bool IsPerishable { get; set; }
    /// <summary>
    /// Default consumption rule string; ItemInheritanceResolver copies it through Clone but never
    /// inherits it from a parent.
    /// </summary>
    public string ConsumptionMethod { get; set; } = "FEFO";
    public string? StorageType { get; set; }
    public int? FrozenShelfLifeDays { get; set; }
    public int? ThawShelfLifeDays { get; set; }
    public bool? AllowThaw { get; set; }
    public bool? AllowRefreeze { get; set; }
    public int? RefreezeGraceHours { get; set; }
    public bool? CannotBeRefrigerated { get; set; }
    public bool? CannotBeFrozen { get; set; }
    public bool? CannotBeHeated { get; set; }
    public int? DefaultReceiveQualityStatusId { get; set; }
    public DateTime? CreatedUtc { get; set; }
    public DateTime? UpdatedUtc { get; set; }
}



/// <summary>
/// Availability figures derived from stock; only the stored quantities are set, and the rest are
/// computed on read.
/// </summary>
public class ItemAvailability
{
    public int ItemId { get; set; }
    public string? ItemCode { get; set; }
    public string? ItemName { get; set; }
    public string? UomCode { get; set; }
    public decimal QtyOnHand { get; set; }
    public decimal QtyCommitted { get; set; }
    /// <summary>
    /// On-hand minus committed: 10 on hand with 12 committed gives -2, which makes IsShort true.
    /// </summary>
    public decimal QtyAvailable => QtyOnHand - QtyCommitted;
    public decimal QtyInbound { get; set; }
    /// <summary>
    /// Adds inbound to available: -2 available plus 5 inbound gives an ATP of 3, so IsAtpShort is
    /// false even though IsShort is true.
    /// </summary>
    public decimal QtyAtp => QtyAvailable + QtyInbound;
    public DateTime? NeedDate { get; set; }
    public bool IsShort => QtyAvailable < 0;
    public bool IsAtpShort => QtyAtp < 0;
}





public class ItemCategory
{
    public string? Name { get; set; }
}

public static class ItemInheritanceResolver
{
    /// <summary>
    /// Resolves every non-null item in order and returns a new list of the same length; a null
    /// sequence yields an empty list.
    /// </summary>
    public static List<Item> ResolveList(
        IEnumerable<Item>? items,
        Func<string, Item?>? missingParentResolver = null)
    {
        // Null entries are dropped here, so they produce no output item at all.
        var sourceItems = (items ?? [])
            .Where(item => item is not null)
            .ToList();
        // Items with blank codes are left out of this index but are still resolved below; when
        // codes repeat, ignoring case, the first item with that code is the one used as a parent.
        var byCode = sourceItems
            .Where(item => !string.IsNullOrWhiteSpace(item.ItemCode))
            .GroupBy(item => item.ItemCode, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);

        return sourceItems
            .Select(child =>
            {
                Item? parent = null;
                // The parent code is trimmed before lookup, but index keys are stored untrimmed,
                // so a parent whose own ItemCode has surrounding spaces is not found locally. If
                // the local lookup fails, the callback is tried; its non-null result is assigned
                // into localParent so both paths share the IsGeneric check.
                if (!string.IsNullOrWhiteSpace(child.ParentItemCode)
                    && (byCode.TryGetValue(child.ParentItemCode.Trim(), out var localParent)
                        || (missingParentResolver?.Invoke(child.ParentItemCode.Trim()) is { } missingParent
                            && (localParent = missingParent) is not null))
                    && localParent.IsGeneric)
                {
                    // A parent that is found but is not generic is ignored, and the child is
                    // resolved with no parent.
                    parent = localParent;
                }

                // Passing a null parent still clones the item and applies the "ea" unit default.
                return Resolve(child, parent);
            })
            .ToList();
    }

    /// <summary>
    /// Returns a new Item; the child argument is never modified. Nullable fields take the parent's
    /// value only when null, and string fields only when null, empty or whitespace. IsPerishable,
    /// ConsumptionMethod, ContainerType, DefaultReceiveQualityStatusId and the purchase fields are
    /// never inherited.
    /// </summary>
    public static Item Resolve(Item child, Item? parent)
    {
        ArgumentNullException.ThrowIfNull(child);

        var resolved = Clone(child);

        // The generic check is repeated here so direct callers of Resolve get the same rule as
        // ResolveList.
        if (parent?.IsGeneric == true)
        {
            resolved.DefaultLocationId ??= parent.DefaultLocationId;
            resolved.DefaultUomCode = string.IsNullOrWhiteSpace(resolved.DefaultUomCode)
                ? parent.DefaultUomCode
                : resolved.DefaultUomCode;
            resolved.DefaultShelfLifeDays ??= parent.DefaultShelfLifeDays;
            resolved.DefaultUnitSize ??= parent.DefaultUnitSize;
            resolved.DefaultUnitSizeUom = string.IsNullOrWhiteSpace(resolved.DefaultUnitSizeUom)
                ? parent.DefaultUnitSizeUom
                : resolved.DefaultUnitSizeUom;
            resolved.QuantityPrecision ??= parent.QuantityPrecision;
            resolved.StorageType = string.IsNullOrWhiteSpace(resolved.StorageType)
                ? parent.StorageType
                : resolved.StorageType;
            resolved.FrozenShelfLifeDays ??= parent.FrozenShelfLifeDays;
            resolved.ThawShelfLifeDays ??= parent.ThawShelfLifeDays;
            resolved.AllowThaw ??= parent.AllowThaw;
            resolved.AllowRefreeze ??= parent.AllowRefreeze;
            resolved.RefreezeGraceHours ??= parent.RefreezeGraceHours;
            resolved.CannotBeRefrigerated ??= parent.CannotBeRefrigerated;
            resolved.CannotBeFrozen ??= parent.CannotBeFrozen;
            resolved.CannotBeHeated ??= parent.CannotBeHeated;
            resolved.Brand = string.IsNullOrWhiteSpace(resolved.Brand)
                ? parent.Brand
                : resolved.Brand;
            resolved.Category = string.IsNullOrWhiteSpace(resolved.Category)
                ? parent.Category
                : resolved.Category;
            resolved.StandardCost ??= parent.StandardCost;
            // Zero is treated as unset, so a child that means 0 still gets the parent's value; for
            // example, a child minimum of 0 under a parent minimum of 5 resolves to 5.
            if (resolved.MinStockLevel == 0)
                resolved.MinStockLevel = parent.MinStockLevel;
            if (resolved.MaxStockLevel == 0)
                resolved.MaxStockLevel = parent.MaxStockLevel;
        }

        // Runs after inheritance, so "ea" applies only when neither the child nor a generic parent
        // supplied a unit.
        if (string.IsNullOrWhiteSpace(resolved.DefaultUomCode))
        {
            resolved.DefaultUomCode = "ea";
        }

        return resolved;
    }

    /// <summary>
    /// Copies every settable Item property into a new instance. All of them are strings or value
    /// types, so the copy shares no mutable state with the source; a property added to Item must
    /// also be added here, or it is lost on resolve.
    /// </summary>
    private static Item Clone(Item source)
    {
        return new Item
        {
            ItemId = source.ItemId,
            ItemCode = source.ItemCode,
            Name = source.Name,
            ParentItemCode = source.ParentItemCode,
            Barcode = source.Barcode,
            Description = source.Description,
            Brand = source.Brand,
            Category = source.Category,
            ImageUrl = source.ImageUrl,
            IsActive = source.IsActive,
            IsFinishedGood = source.IsFinishedGood,
            IsGeneric = source.IsGeneric,
            IsConsumable = source.IsConsumable,
            Notes = source.Notes,
            DefaultLocationId = source.DefaultLocationId,
            MinStockLevel = source.MinStockLevel,
            MaxStockLevel = source.MaxStockLevel,
            DefaultUomCode = source.DefaultUomCode,
            ContainerType = source.ContainerType,
            StandardCost = source.StandardCost,
            EffectivePurchasePrice = source.EffectivePurchasePrice,
            EffectivePurchaseVendorId = source.EffectivePurchaseVendorId,
            EffectivePurchaseOfferId = source.EffectivePurchaseOfferId,
            EffectivePurchaseMethod = source.EffectivePurchaseMethod,
            DefaultShelfLifeDays = source.DefaultShelfLifeDays,
            DefaultUnitSize = source.DefaultUnitSize,
            DefaultUnitSizeUom = source.DefaultUnitSizeUom,
            QuantityPrecision = source.QuantityPrecision,
            IsPerishable = source.IsPerishable,
            StorageType = source.StorageType,
            FrozenShelfLifeDays = source.FrozenShelfLifeDays,
            ThawShelfLifeDays = source.ThawShelfLifeDays,
            AllowThaw = source.AllowThaw,
            AllowRefreeze = source.AllowRefreeze,
            RefreezeGraceHours = source.RefreezeGraceHours,
            CannotBeRefrigerated = source.CannotBeRefrigerated,
            CannotBeFrozen = source.CannotBeFrozen,
            CannotBeHeated = source.CannotBeHeated,
            ConsumptionMethod = source.ConsumptionMethod,
            DefaultReceiveQualityStatusId = source.DefaultReceiveQualityStatusId,
            CreatedUtc = source.CreatedUtc,
            UpdatedUtc = source.UpdatedUtc,
        };
    }
}
/// <summary>
/// Stock lot record; Version starts at 1. DateAddedUtc and ExpirationDateUtc are held as strings,
/// while the freezer and thaw timestamps are DateTime values.
/// </summary>
public class ItemLot
{
    public int LotId { get; set; }
    public int ItemId { get; set; }
    public int LocationId { get; set; }
    public int? BinId { get; set; }
    public string? BinCode { get; set; }
    public int? VendorId { get; set; }
    public decimal QtyOnHand { get; set; }
    public string? UomCode { get; set; }
    public decimal? UnitCost { get; set; }
    public string? DateAddedUtc { get; set; }
    public string? ExpirationDateUtc { get; set; }
    public string? SourceBarcode { get; set; }
    public string? BatchNumber { get; set; }
    public string? Notes { get; set; }
    public int? QualityStatusId { get; set; }
    public int Version { get; set; } = 1;
    /// <summary>
    /// The lot, parent and origin Guids, along with QualityPartitionGroupGuid, are all nullable, so
    /// code reading lineage must handle a lot that has none.
    /// </summary>
    public Guid? LotGuid { get; set; }
    public Guid? ParentLotGuid { get; set; }
    public Guid? OriginLotGuid { get; set; }
    public Guid? QualityPartitionGroupGuid { get; set; }
    public bool IsManuallySeparated { get; set; }
    public bool IsFrozen { get; set; }
    public DateTime? FreezerEntryDateUtc { get; set; }
    public DateTime? OriginalExpirationDateUtc { get; set; }
    public DateTime? LastThawDateUtc { get; set; }
}

public class ItemNutrition
{
    public int ItemId { get; set; }
    public decimal? ServingsPerContainer { get; set; }
    public decimal? ServingSize { get; set; }
    public string? ServingUnit { get; set; }

    public decimal? Calories { get; set; }

    public decimal? FatG { get; set; }
    public decimal? SaturatedFatG { get; set; }
    public decimal? TransFatG { get; set; }

    public decimal? CholesterolMg { get; set; }

    public decimal? CarbsG { get; set; }
    public decimal? ProteinG { get; set; }
    public decimal? FiberG { get; set; }
    public decimal? SugarG { get; set; }
    public decimal? AddedSugarG { get; set; }
    public decimal? SodiumMg { get; set; }
    public decimal? VitaminDMcg { get; set; }
    public decimal? CalciumMg { get; set; }
    public decimal? IronMg { get; set; }
    public decimal? PotassiumMg { get; set; }
    public string? Ingredients { get; set; }
}

/// <summary>
/// Vendor offer for an item; BaseQtyPerPurchaseUom, the count of base units in one purchase unit,
/// defaults to 1.
/// </summary>
public class ItemVendor
{
    public int ItemVendorId { get; set; }
    public int ItemId { get; set; }
    public int VendorId { get; set; }
    public string? VendorSku { get; set; }
    public string? PurchaseUomCode { get; set; }
    public decimal BaseQtyPerPurchaseUom { get; set; } = 1m;
    public decimal? MinimumOrderQty { get; set; }
    public decimal? MaximumOrderQty { get; set; }
    public int? OrderLimitWindowDays { get; set; }
    public int? LeadTimeDays { get; set; }

    public decimal Price { get; set; }

    /// <summary>
    /// Price of one base unit: a Price of 24 with 12 base units per purchase unit gives 2. A
    /// quantity of zero or below yields 0 instead of dividing.
    /// </summary>
    public decimal BaseUnitPrice =>
        this.BaseQtyPerPurchaseUom > 0
            ? this.Price / this.BaseQtyPerPurchaseUom
            : 0m;
    public string? ProductUrl { get; set; }
    public bool IsPreferred { get; set; }
    public int Priority { get; set; }


    //Join-only, helper fields for UI
    public string? VendorName { get; set; }
}
