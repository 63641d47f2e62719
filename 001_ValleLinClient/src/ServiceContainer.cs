/*
 * Holds one instance of each API client the desktop client uses, exposed mostly through repository
 * and service interfaces, and builds them all in CreateFromApi. That factory creates one
 * HttpClient with the base address, a 30-second timeout and an optional token passed to
 * AuthApiClient.ApplyToken. It then hands that same HttpClient to every client, so all of them
 * share its settings. It also points the static ApiClientBase.Logger at this container's
 * SystemLogService. Every slot has a public setter, so callers can replace a client after
 * construction.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Services;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Client.Workflows;

namespace ValleLin.Client
{
    /// <summary>
    /// ServiceContainer — provides every API client the desktop form can depend on.
    /// Each interface member is wired to an HTTP client hitting ValleLin.Server.
    /// </summary>
    public class ServiceContainer
    {
        // Diagnostics log shared by the API clients.
        public SystemLogService? SystemLog { get; set; }

        // Auth (not part of the data access interfaces)
        public AuthApiClient? Auth { get; set; }
        /// <summary>
        /// Typed as the concrete AuditEventApiClient rather than an interface, like Auth above.
        /// </summary>
        public AuditEventApiClient? AuditEvents { get; set; }
        /// <summary>
        /// The private setter means only code inside this class can assign it; CreateFromApi is
        /// where that happens. A container built with new keeps it empty.
        /// </summary>
        public string ApiBaseUrl { get; private set; } = string.Empty;

        // Every injectable slot is declared as the matching I*Repository interface,
        // NOT the concrete *ApiClient.
        // That lets us swap the implementation here without touching the consumers.
        public IItemRepository? Items { get; set; }
        /// <summary>
        /// Every slot is null until CreateFromApi or a caller assigns it, which is what the
        /// nullable annotations express.
        /// </summary>
        public ILocationRepository? Locations { get; set; }
        public ILocationTypeRepository? LocationTypes { get; set; }
        public ILocationBinRepository? LocationBins { get; set; }
        public IProductionZoneLocationAssignmentRepository? ProductionZoneAssignments { get; set; }
        public IBinTemplateRepository? BinTemplates { get; set; }
        public IQualityStatusRepository? QualityStatuses { get; set; }
        public ISiteRepository? Sites { get; set; }
        public IVendorRepository? Vendors { get; set; }
        public IVendorContactRepository? VendorContacts { get; set; }
        public IItemVendorRepository? ItemVendors { get; set; }
        public IBarcodesRepository? Barcodes { get; set; }
        public IRecipeRepository? Recipes { get; set; }
        public IProductionRepository? Production { get; set; }
        public IProductionLineRepository? ProductionLines { get; set; }
        public ICostCenterRepository? CostCenters { get; set; }
        public IEmployeeRepository? Employees { get; set; }
        public ILaborEntryRepository? LaborEntries { get; set; }
        public IReferenceDataRepository? ReferenceData { get; set; }
        public IUnitConversionRepository? Conversions { get; set; }
        public ITaxRepository? Taxes { get; set; }
        public IShelfLifeRulesRepository? ShelfLifeRules { get; set; }
        public IUserRepository? Users { get; set; }
        public IAccessRepository? Access { get; set; }
        public ISettingsRepository? Settings { get; set; }
        public IUiSettingsRepository? UiSettings { get; set; }
        public IItemLotsRepository? Lots { get; set; }
        public IItemNutritionRepository? Nutrition { get; set; }
        public IPurchaseOrderRepository? PurchaseOrders { get; set; }
        public IPurchaseOrderCommunicationRepository? PurchaseOrderCommunications { get; set; }
        /// <summary>
        /// Unlike its neighbours, this slot is typed as the concrete client, so consumers depend on
        /// that class directly.
        /// </summary>
        public PurchaseOrderAttachmentApiClient? PurchaseOrderAttachments { get; set; }
        public ICustomerRepository? Customers { get; set; }
        public ISalesOrderRepository? SalesOrders { get; set; }
        public IInventoryCommitmentRepository? Commitments { get; set; }
        public IRecurringConsumptionRuleRepository? RecurringRules { get; set; }
        public ILabelTemplateRepository? LabelTemplates { get; set; }
        public ILabelTemplateRevisionRepository? LabelTemplateRevisions { get; set; }
        public IPrintJobRepository? PrintJobs { get; set; }
        public ILabelBatchRepository? LabelBatches { get; set; }
        public IAdminRepository? Admin { get; set; }

        // Complex / multi-step services (not simple CRUD). Inventory is the interface
        // from ValleLin.Core; its HTTP implementation is InventoryApiClient.
        public IInventoryService? Inventory { get; set; }
        public IInventoryWorkflowCommandService? InventoryWorkflows { get; set; }
        public IProductionWorkflowApiClient? ProductionWorkflows { get; set; }
        public IUnitConversionService? ConversionService { get; set; }
        public IProductionSourceScopeService? ProductionSourceScopes { get; set; }
        public IProductionMaterialReadinessService? ProductionMaterialReadiness { get; set; }
        public IProductionStagingService? ProductionStaging { get; set; }
        public IProductionMaterialPlanningService? ProductionMaterialPlanning { get; set; }
        public IProcurementExceptionWorkflowService? ProcurementExceptions { get; set; }
        public IPurchasingResponsibilityService? PurchasingResponsibilities { get; set; }
        public IUserNotificationService? Notifications { get; set; }
        public IUserProfileService? UserProfile { get; set; }
        public ITemporaryRoleService? TemporaryRoles { get; set; }
        public IBomCostRollupService? CostRollup { get; set; }
        public IUpcLookupService? UpcService { get; set; }
        public ICostingService? Costing { get; set; }

        /// <summary>
        /// Transactions matching a query. Shortcut to the inventory service.
        /// </summary>
        public List<ValleLin.Core.Models.InventoryTransaction> GetTransactions(ValleLin.Core.Services.TransactionQuery query) => Inventory.GetTransactions(query);

        /// <summary>
        /// Build a fully wired STORM API client.
        /// </summary>
        public static ServiceContainer CreateFromApi(string apiBaseUrl, string? jwtToken = null)
        {
            var http = new System.Net.Http.HttpClient
            {
                BaseAddress = new Uri(apiBaseUrl)
            };
            // A dead server (wrong IP/port) must fail fast instead of waiting for
            // the default 100 s timeout.
            http.Timeout = TimeSpan.FromSeconds(30);

            // Only a non-blank token is passed to AuthApiClient.ApplyToken; otherwise the
            // HttpClient is used as created.
            if (!string.IsNullOrWhiteSpace(jwtToken))
                AuthApiClient.ApplyToken(http, jwtToken);

            // SystemLogService keeps at most this many entries (800) and drops the oldest first.
            // Its constructor raises any capacity below 50 to 50.
            var svc = new ServiceContainer
            {
                ApiBaseUrl = apiBaseUrl,
                SystemLog = new SystemLogService(800)
            };

            // Route every ApiClientBase log line into the shared SystemLogService
            // so HTTP failures show up in Settings > Logs.
            ApiClientBase.Logger = (level, message) =>
            {
                // The lambda captures svc, so each message goes to whatever SystemLog the
                // container holds at call time, including one assigned later. Logger is static on
                // ApiClientBase, so building another container sends every client's log lines to
                // the newest container.
                try
                {
                    // If SystemLog has been set to null, the message is dropped without error.
                    if (svc.SystemLog == null) return;
                    // Level strings are matched exactly and are case-sensitive. Any other text,
                    // such as "Error" or "warn", falls through to the Error branch.
                    switch (level)
                    {
                        // Each message is tagged with the source ApiClient, whatever the level.
                        case "Debug": svc.SystemLog.Debug(message, "ApiClient"); break;
                        case "Info": svc.SystemLog.Info(message, "ApiClient"); break;
                        case "Warn": svc.SystemLog.Warn(message, "ApiClient"); break;
                        default: svc.SystemLog.Error(message, "ApiClient"); break;
                    }
                }
                catch (System.Exception) { /* logging must never break the request */ }
            };

            // Instantiate every API client over the shared HttpClient
            svc.Auth = new AuthApiClient(http);
            // Every client takes only the shared HttpClient, so all of them send through the same
            // base address and timeout.
            svc.AuditEvents = new AuditEventApiClient(http);
            svc.Items = new ItemApiClient(http);
            svc.Locations = new LocationApiClient(http);
            svc.LocationTypes = new LocationTypeApiClient(http);
            svc.LocationBins = new LocationBinApiClient(http);
            svc.ProductionZoneAssignments = new ProductionZoneLocationAssignmentApiClient(http);
            svc.BinTemplates = new BinTemplateApiClient(http);
            svc.QualityStatuses = new QualityStatusApiClient(http);
            svc.Sites = new SiteApiClient(http);
            svc.Vendors = new VendorApiClient(http);
            svc.VendorContacts = new VendorContactApiClient(http);
            svc.ItemVendors = new ItemVendorApiClient(http);
            svc.Barcodes = new BarcodesApiClient(http);
            svc.Recipes = new RecipeApiClient(http);
            svc.Production = new ProductionApiClient(http);
            svc.ProductionLines = new ProductionLineApiClient(http);
            svc.CostCenters = new CostCenterApiClient(http);
            svc.Employees = new EmployeeApiClient(http);
            svc.LaborEntries = new LaborEntryApiClient(http);
            svc.ReferenceData = new ReferenceDataApiClient(http);
            svc.Conversions = new UnitConversionApiClient(http);
            svc.Taxes = new TaxApiClient(http);
            svc.ShelfLifeRules = new ShelfLifeApiClient(http);
            svc.Users = new UserApiClient(http);
            svc.Access = new AccessApiClient(http);
            svc.Settings = new SettingsApiClient(http);
            svc.UiSettings = new UiSettingsApiClient(http);
            svc.Lots = new ItemLotsApiClient(http);
            svc.Nutrition = new ItemNutritionApiClient(http);
            svc.PurchaseOrders = new PurchaseOrderApiClient(http);
            svc.PurchaseOrderCommunications = new PurchaseOrderCommunicationApiClient(http);
            svc.PurchaseOrderAttachments = new PurchaseOrderAttachmentApiClient(http);
            svc.Customers = new CustomerApiClient(http);
            svc.SalesOrders = new SalesOrderApiClient(http);
            svc.Commitments = new InventoryCommitmentApiClient(http);
            svc.RecurringRules = new RecurringRulesApiClient(http);
            svc.LabelTemplates = new LabelTemplateApiClient(http);
            svc.LabelTemplateRevisions = new LabelTemplateRevisionApiClient(http);
            svc.PrintJobs = new PrintJobApiClient(http);
            svc.LabelBatches = new LabelBatchApiClient(http);
            svc.Admin = new AdminApiClient(http);

            // Inventory is the object that GetTransactions forwards to, so that shortcut can be
            // used only after this slot is set.
            svc.Inventory = new InventoryApiClient(http);
            // One workflow client serves both the inventory and the production workflow slots.
            var workflows = new InventoryWorkflowApiClient(http);
            svc.InventoryWorkflows = workflows;
            // Both slots refer to one object, so assigning a new value to one slot later leaves
            // the other pointing at the old client.
            svc.ProductionWorkflows = workflows;
            svc.ConversionService = new UnitConversionServiceApiClient(http);
            svc.ProductionSourceScopes = new ProductionSourceScopeApiClient(http);
            svc.ProductionMaterialReadiness = new ProductionMaterialReadinessApiClient(http);
            svc.ProductionStaging = new ProductionStagingApiClient(http);
            svc.ProductionMaterialPlanning = new ProductionMaterialPlanningApiClient(http);
            svc.ProcurementExceptions = new ProcurementExceptionApiClient(http);
            svc.PurchasingResponsibilities = new PurchasingResponsibilityApiClient(http);
            svc.Notifications = new UserNotificationApiClient(http);
            svc.UserProfile = new UserProfileApiClient(http);
            svc.TemporaryRoles = new TemporaryRoleApiClient(http);
            svc.CostRollup = new BomCostRollupApiClient(http);
            svc.UpcService = new UpcLookupApiClient(http);
            svc.Costing = new CostingApiClient(http);

            // SystemLog cannot be null here because the object initializer above has just set it.
            // The line records the base URL under the ServiceContainer source.
            svc.SystemLog.Debug("ServiceContainer created. API BaseUrl = " + apiBaseUrl, nameof(ServiceContainer));

            // The HttpClient created above is not stored on the container itself. It stays
            // reachable only through the clients that hold it.
            return svc;
        }
    }
}
