/*
 * Database administration over HTTP: an SQL export, table and column listings, and ad-hoc SQL
 * runs, each one request through ApiClientBase.
 */
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client;

public class AdminApiClient : ApiClientBase, IAdminRepository
{
    public AdminApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// The export is a file, read whole as bytes; a failed export throws.
    /// </summary>
    public byte[] ExportSql(string mode) =>
        RunSync(() => _http.GetByteArrayAsync($"api/admin/export?mode={Uri.EscapeDataString(mode)}"));

    /// <summary>
    /// A failed listing is logged and reads as an empty list.
    /// </summary>
    public List<string> GetTables() => GetList<string>("api/admin/tables");

    public List<AdminColumnInfo> GetColumns(string tableName) =>
        GetList<AdminColumnInfo>($"api/admin/tables/{Uri.EscapeDataString(tableName)}/columns");

    /// <summary>
    /// Strict: failures throw, and an empty response body returns null.
    /// </summary>
    public AdminQueryResult RunSql(AdminQueryRequest request) =>
        PostReturn<AdminQueryRequest, AdminQueryResult>("api/admin/sql", request);
}
