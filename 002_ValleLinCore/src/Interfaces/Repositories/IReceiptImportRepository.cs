/*
 * Declares storage for receipt imports, referred to through the ReceiptImportModel alias, and
 * their parsed lines, with per-stage status updates and a link to a purchase order.
 */
using System.Collections.Generic;
using ValleLin.Core.Models.Receipt;
using ReceiptImportModel = ValleLin.Core.Models.Receipt.ReceiptImport;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Receipt import lifecycle: OCR -> parse/match -> user review -> PO link.
    /// </summary>
    public interface IReceiptImportRepository
    {
        ReceiptImportModel GetById(int importId);
        List<ReceiptImportLine> GetLines(int importId);
        List<ReceiptImportModel> GetRecent(int limit = 50);
        List<ReceiptImportModel> GetByVendor(int vendorId);

        int Create(ReceiptImportModel import);
        /// <summary>
        /// The OCR and parse stages each take a status string plus optional JSON payloads that
        /// default to null.
        /// </summary>
        void UpdateOcrStatus(int importId, string status, string? rawJson = null, string? normalizedJson = null);
        void UpdateParseStatus(int importId, string status, string? parsedJson = null);

        void SaveLines(int importId, List<ReceiptImportLine> lines);
        void UpdateLine(ReceiptImportLine line);

        void LinkToPurchaseOrder(int importId, int poId);

        void Delete(int importId);
    }
}
