/*
 * Groups the program's fixed string vocabularies as static classes of public const string fields,
 * so callers can name these words by field. Most values equal their field names, with exceptions:
 * DocumentKinds uses lower snake_case, ScanCodeTypes uses short upper-case codes, and
 * LabelTemplateCategories maps WorkInProcess to "WIP" and GeneralPurpose to "General". Some
 * strings appear in more than one vocabulary, such as "Draft", "ConfigurationError",
 * "NutritionFacts" and "IngredientList", so a bare value does not show which set it came from.
 * NutritionLabelStyles sits in the Services namespace, not Models.
 */
namespace ValleLin.Core.Models
{
    /// <summary>
    /// Four BOM type words, each value equal to its field name.
    /// </summary>
    public static class BomTypes
    {
        public const string Production = "Production";
        public const string Disassembly = "Disassembly";
        public const string SalesKit = "SalesKit";
        public const string Template = "Template";
    }

    /// <summary>
    /// Document kind values are lower snake_case strings, such as "item_photo" for ItemPhoto, not
    /// the PascalCase field names.
    /// </summary>
    public static class DocumentKinds
    {
        public const string ReceiptOriginal = "receipt_original";
        public const string ReceiptOcrWorking = "receipt_ocr_working";
        public const string InvoiceImage = "invoice_image";
        public const string PackingSlip = "packing_slip";
        public const string VendorDocument = "vendor_document";
        public const string SupplierOrderConfirmation = "supplier_order_confirmation";
        public const string ItemPhoto = "item_photo";
        public const string BarcodeImage = "barcode_image";
        public const string MsdsSheet = "msds_sheet";
    }

    /// <summary>
    /// Two movement document type words, one for receipts and one for issues.
    /// </summary>
    public static class InventoryMovementDocumentTypes
    {
        public const string GoodsReceipt = "GoodsReceipt";
        public const string GoodsIssue = "GoodsIssue";
    }

    /// <summary>
    /// Label batch status words. "Draft" is also a PrintJobStatus value.
    /// </summary>
    public static class LabelBatchStatus
    {
        public const string Draft = "Draft";
        public const string Printed = "Printed";
        public const string Superseded = "Superseded";
        public const string Consumed = "Consumed";
        public const string Voided = "Voided";
    }

    /// <summary>
    /// Label block type words, each equal to its field name. "NutritionFacts" and "IngredientList"
    /// also appear in LabelDataFields.
    /// </summary>
    public static class LabelBlockTypes
    {
        public const string Text = "Text";
        public const string QRCode = "QRCode";
        public const string Barcode = "Barcode";
        public const string NutritionFacts = "NutritionFacts";
        public const string Image = "Image";
        public const string Separator = "Separator";
        public const string Box = "Box";
        public const string Circle = "Circle";
        /// <summary>
        /// Inside this class the simple name DateTime refers to this constant, not to
        /// System.DateTime.
        /// </summary>
        public const string DateTime = "DateTime";
        public const string IngredientList = "IngredientList";
        public const string AllergenCallout = "AllergenCallout";
    }

    /// <summary>
    /// Four severity words for label changes, each equal to its field name.
    /// </summary>
    public static class LabelChangeSeverity
    {
        public const string Cosmetic = "Cosmetic";
        public const string Operational = "Operational";
        public const string Regulatory = "Regulatory";
        public const string Critical = "Critical";
    }

    /// <summary>
    /// Names of data fields a label can show, each value spelled the same as its field name, for
    /// example "PONumber" and "UpcCode".
    /// </summary>
    public static class LabelDataFields
    {
        public const string ItemCode = "ItemCode";
        public const string ItemName = "ItemName";
        public const string ItemDescription = "ItemDescription";
        public const string ItemGroup = "ItemGroup";
        public const string UoM = "UoM";
        public const string NetWeight = "NetWeight";
        public const string GrossWeight = "GrossWeight";
        public const string WeightUoM = "WeightUoM";
        public const string LotNumber = "LotNumber";
        public const string BatchNumber = "BatchNumber";
        public const string ProductionDate = "ProductionDate";
        public const string ExpiryDate = "ExpiryDate";
        public const string BestByDate = "BestByDate";
        public const string ReceiveDate = "ReceiveDate";
        public const string Quantity = "Quantity";
        public const string QuantityUoM = "QuantityUoM";
        public const string ProductionOrderNumber = "ProductionOrderNumber";
        public const string ProductionLineName = "ProductionLineName";
        public const string VendorName = "VendorName";
        public const string VendorCode = "VendorCode";
        public const string PONumber = "PONumber";
        public const string SiteName = "SiteName";
        public const string LocationName = "LocationName";
        public const string BinCode = "BinCode";
        public const string NutritionFacts = "NutritionFacts";
        public const string IngredientList = "IngredientList";
        public const string Allergens = "Allergens";
        public const string ServingSize = "ServingSize";
        public const string Calories = "Calories";
        public const string StormCode = "StormCode";
        public const string UpcCode = "UpcCode";
        public const string PrintDate = "PrintDate";
        public const string PrintedBy = "PrintedBy";
        public const string LabelRevision = "LabelRevision";
    }

    /// <summary>
    /// Template category words. Most match their field names; two do not.
    /// </summary>
    public static class LabelTemplateCategories
    {
        public const string FinishedGoods = "FinishedGoods";
        public const string RawMaterial = "RawMaterial";
        /// <summary>
        /// The stored value is "WIP", not "WorkInProcess".
        /// </summary>
        public const string WorkInProcess = "WIP";
        public const string Location = "Location";
        public const string Bin = "Bin";
        public const string Lot = "Lot";
        public const string Pallet = "Pallet";
        public const string Tote = "Tote";
        /// <summary>
        /// The stored value is "General", not "GeneralPurpose".
        /// </summary>
        public const string GeneralPurpose = "General";
    }

    /// <summary>
    /// Print job status words. "Draft" is shared with LabelBatchStatus.
    /// </summary>
    public static class PrintJobStatus
    {
        public const string Draft = "Draft";
        public const string Queued = "Queued";
        public const string Printing = "Printing";
        public const string Completed = "Completed";
        public const string Cancelled = "Cancelled";
        public const string Failed = "Failed";
    }

    /// <summary>
    /// Two projection state words for procurement exceptions.
    /// </summary>
    public static class ProcurementExceptionProjectionStates
    {
        public const string Current = "Current";
        public const string Blocked = "Blocked";
    }

    /// <summary>
    /// Procurement exception statuses. These are the strings the workflow status filter would be
    /// compared against.
    /// </summary>
    public static class ProcurementExceptionStatuses
    {
        public const string Open = "Open";
        public const string Acknowledged = "Acknowledged";
        public const string Resolved = "Resolved";
    }

    /// <summary>
    /// Three demand class words for production planning.
    /// </summary>
    public static class ProductionDemandClasses
    {
        public const string PlannedSoft = "PlannedSoft";
        public const string ReleasedApproved = "ReleasedApproved";
        public const string StartedHard = "StartedHard";
    }

    /// <summary>
    /// Two target kinds: one exact item, or a generic family.
    /// </summary>
    public static class ProductionPlanningTargetKinds
    {
        public const string ExactItem = "ExactItem";
        public const string GenericFamily = "GenericFamily";
    }

    /// <summary>
    /// Readiness status words. "ConfigurationError" also appears in ProductionSourceScopeModes.
    /// </summary>
    public static class ProductionReadinessStatuses
    {
        public const string Ready = "Ready";
        public const string Short = "Short";
        public const string Unavailable = "Unavailable";
        public const string OptionalUnavailable = "OptionalUnavailable";
        public const string ConfigurationError = "ConfigurationError";
    }

    /// <summary>
    /// Three diagnostic severity words, from Info to Error.
    /// </summary>
    public static class ProductionSourceScopeDiagnosticSeverities
    {
        public const string Info = "Info";
        public const string Warning = "Warning";
        public const string Error = "Error";
    }

    /// <summary>
    /// Source scope mode words. ConfigurationError has the same string as the readiness status of
    /// that name.
    /// </summary>
    public static class ProductionSourceScopeModes
    {
        public const string PlantWidePooled = "PlantWidePooled";
        public const string ProductionLocationInputs = "ProductionLocationInputs";
        public const string ConfigurationError = "ConfigurationError";
    }

    /// <summary>
    /// Two supply class words: usable on-hand stock and submitted firm supply.
    /// </summary>
    public static class ProductionSupplyClasses
    {
        public const string UsableOnHand = "UsableOnHand";
        public const string SubmittedFirm = "SubmittedFirm";
    }

    /// <summary>
    /// Scan code type words are short upper-case codes, not field names; for example Location is
    /// "LOC" and Transfer is "XFER", while Item is "ITEM".
    /// </summary>
    public static class ScanCodeTypes
    {
        public const string Item = "ITEM";
        public const string Lot = "LOT";
        public const string Location = "LOC";
        public const string Bin = "BIN";
        public const string Pallet = "PALLET";
        public const string Tote = "TOTE";
        public const string Employee = "EMP";
        public const string PurchaseOrder = "PO";
        public const string SalesOrder = "SO";
        public const string PickList = "PICK";
        public const string ProductionOrder = "PROD";
        public const string Shipment = "SHIP";
        public const string Transfer = "XFER";
        public const string Check = "CHECK";
        public const string Receive = "RCV";
        public const string Action = "ACTION";
        public const string Mode = "MODE";
        public const string Station = "STATION";
    }
}

namespace ValleLin.Core.Services
{
    /// <summary>
    /// Three nutrition label style words, declared in ValleLin.Core.Services instead of Models.
    /// </summary>
    public static class NutritionLabelStyles
    {
        public const string Basic = "Basic";
        public const string Standard = "Standard";
        public const string Tabular = "Tabular";
    }
}
