/*
 * Collects the permission code strings, one public constant per permission, plus All, which
 * gathers them into a single read-only list. Each code is lowercase and dot-separated, begins with
 * an area such as system, inventory or production, and uses hyphens inside multi-word segments.
 * Roles and users carry permissions as plain strings, so the value of a constant, not its C# name,
 * is the text those lists must contain to match.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Security;

public static class PermissionCodes
{
    /// <summary>
    /// System-level codes cover administration, users, roles, query execution, database export and
    /// audit viewing. Because these are const, their values are compiled into any code that
    /// references them, so a changed value takes effect there only after that code is rebuilt.
    /// </summary>
    public const string SystemAdmin = "system.admin";
    public const string SystemUsersView = "system.users.view";
    public const string SystemUsersManage = "system.users.manage";
    public const string SystemRolesView = "system.roles.view";
    public const string SystemRolesManage = "system.roles.manage";
    public const string SystemQueryExecute = "system.query.execute";
    public const string SystemDatabaseExport = "system.database.export";
    public const string SystemAuditView = "system.audit.view";

    /// <summary>
    /// Master-data codes come in view/edit pairs for seven areas: items, vendors, locations,
    /// recipes, quality, barcodes and labels.
    /// </summary>
    public const string MasterDataItemsView = "master-data.items.view";
    public const string MasterDataItemsEdit = "master-data.items.edit";
    public const string MasterDataVendorsView = "master-data.vendors.view";
    public const string MasterDataVendorsEdit = "master-data.vendors.edit";
    public const string MasterDataLocationsView = "master-data.locations.view";
    public const string MasterDataLocationsEdit = "master-data.locations.edit";
    public const string MasterDataRecipesView = "master-data.recipes.view";
    public const string MasterDataRecipesEdit = "master-data.recipes.edit";
    public const string MasterDataQualityView = "master-data.quality.view";
    public const string MasterDataQualityEdit = "master-data.quality.edit";
    public const string MasterDataBarcodesView = "master-data.barcodes.view";
    public const string MasterDataBarcodesEdit = "master-data.barcodes.edit";
    public const string MasterDataLabelsView = "master-data.labels.view";
    public const string MasterDataLabelsEdit = "master-data.labels.edit";

    /// <summary>
    /// Inventory codes name single actions rather than view/edit pairs. The cold-chain override and
    /// transaction void are codes of their own, and nothing in this class makes one code include
    /// another.
    /// </summary>
    public const string InventoryView = "inventory.view";
    public const string InventoryReceive = "inventory.receive";
    public const string InventoryIssue = "inventory.issue";
    public const string InventoryWaste = "inventory.waste";
    public const string InventoryTransfer = "inventory.transfer";
    public const string InventoryColdChainOverride = "inventory.cold-chain.override";
    public const string InventoryAdjust = "inventory.adjust";
    public const string InventoryQualityChange = "inventory.quality.change";
    public const string InventoryTransactionVoid = "inventory.transaction.void";

    /// <summary>
    /// Purchasing splits orders into view, edit, approve and receive, and keeps exceptions and
    /// responsibilities as separate codes.
    /// </summary>
    public const string PurchasingOrdersView = "purchasing.orders.view";
    public const string PurchasingOrdersEdit = "purchasing.orders.edit";
    public const string PurchasingOrdersApprove = "purchasing.orders.approve";
    public const string PurchasingOrdersReceive = "purchasing.orders.receive";
    public const string PurchasingExceptionsView = "purchasing.exceptions.view";
    public const string PurchasingExceptionsManage = "purchasing.exceptions.manage";
    public const string PurchasingResponsibilitiesManage = "purchasing.responsibilities.manage";

    /// <summary>
    /// Production has a separate code for each order step (view, create, manage, issue, complete,
    /// close), plus run execution and a material-expiry override.
    /// </summary>
    public const string ProductionOrdersView = "production.orders.view";
    public const string ProductionOrdersCreate = "production.orders.create";
    public const string ProductionOrdersManage = "production.orders.manage";
    public const string ProductionRunsExecute = "production.runs.execute";
    public const string ProductionOrdersIssue = "production.orders.issue";
    public const string ProductionOrdersComplete = "production.orders.complete";
    public const string ProductionOrdersClose = "production.orders.close";
    public const string ProductionMaterialExpiryOverride = "production.material-expiry.override";

    /// <summary>
    /// The remaining areas are accounting, costing, sales, reports and settings; settings has only
    /// a manage code.
    /// </summary>
    public const string AccountingView = "accounting.view";
    public const string AccountingManage = "accounting.manage";
    public const string CostingView = "costing.view";
    public const string CostingEdit = "costing.edit";
    public const string SalesView = "sales.view";
    public const string SalesManage = "sales.manage";
    public const string ReportsView = "reports.view";
    public const string SettingsManage = "settings.manage";

    /// <summary>
    /// All is built once, when the class is first used, and lists all 54 constants once each, in
    /// declaration order. A new constant is left out of All unless it is also added here. Callers
    /// see it only as IReadOnlyList.
    /// </summary>
    public static IReadOnlyList<string> All { get; } =
    [
        SystemAdmin,
        SystemUsersView,
        SystemUsersManage,
        SystemRolesView,
        SystemRolesManage,
        SystemQueryExecute,
        SystemDatabaseExport,
        SystemAuditView,
        MasterDataItemsView,
        MasterDataItemsEdit,
        MasterDataVendorsView,
        MasterDataVendorsEdit,
        MasterDataLocationsView,
        MasterDataLocationsEdit,
        MasterDataRecipesView,
        MasterDataRecipesEdit,
        MasterDataQualityView,
        MasterDataQualityEdit,
        MasterDataBarcodesView,
        MasterDataBarcodesEdit,
        MasterDataLabelsView,
        MasterDataLabelsEdit,
        InventoryView,
        InventoryReceive,
        InventoryIssue,
        InventoryWaste,
        InventoryTransfer,
        InventoryColdChainOverride,
        InventoryAdjust,
        InventoryQualityChange,
        InventoryTransactionVoid,
        PurchasingOrdersView,
        PurchasingOrdersEdit,
        PurchasingOrdersApprove,
        PurchasingOrdersReceive,
        PurchasingExceptionsView,
        PurchasingExceptionsManage,
        PurchasingResponsibilitiesManage,
        ProductionOrdersView,
        ProductionOrdersCreate,
        ProductionOrdersManage,
        ProductionRunsExecute,
        ProductionOrdersIssue,
        ProductionOrdersComplete,
        ProductionOrdersClose,
        ProductionMaterialExpiryOverride,
        AccountingView,
        AccountingManage,
        CostingView,
        CostingEdit,
        SalesView,
        SalesManage,
        ReportsView,
        SettingsManage
    ];
}
