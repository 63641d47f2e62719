/*
 * Declares administrative database access: exporting the database as bytes, listing tables and
 * their columns, and running arbitrary SQL, with request and result shapes for the SQL runner.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IAdminRepository
    {
        byte[] ExportSql(string mode);
        List<string> GetTables();
        List<AdminColumnInfo> GetColumns(string tableName);
        AdminQueryResult RunSql(AdminQueryRequest request);
    }

    public class AdminQueryRequest
    {
        public string Sql { get; set; }
        /// <summary>
        /// Defaults of 500 rows and 20 seconds apply when a caller sets only Sql.
        /// </summary>
        public int MaxRows { get; set; } = 500;
        public int TimeoutSeconds { get; set; } = 20;
    }

    public class AdminQueryResult
    {
        public bool IsQuery { get; set; }
        public int RowsAffected { get; set; }
        /// <summary>
        /// Both collections start empty, so a result carrying only an error or a message still has
        /// non-null Columns and Rows.
        /// </summary>
        public List<string> Columns { get; set; } = new();
        public List<List<object>> Rows { get; set; } = new();
        public string Message { get; set; }
        public string Error { get; set; }
    }

    public class AdminColumnInfo
    {
        public int Ordinal { get; set; }
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public string IsNullable { get; set; }
        public int MaxLength { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
    }
}
