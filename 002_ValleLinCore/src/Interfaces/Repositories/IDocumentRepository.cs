/*
 * Declares two-level document storage. Blobs are found by id or SHA-256 hash, with content fetched
 * by id only when includeContent is passed. Document records are listed by kind and optional
 * entity, by purchase order, or by receipt import.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IDocumentRepository
    {
        int StoreBlob(DocumentBlob blob);
        DocumentBlob GetBlobById(int blobId, bool includeContent = false);
        DocumentBlob GetBlobByHash(string sha256Hash);
        int CreateRecord(DocumentRecord record);
        DocumentRecord GetRecordById(int recordId);
        List<DocumentRecord> GetRecordsByKind(string documentKind, int? entityId = null);
        List<DocumentRecord> GetRecordsByPurchaseOrder(int poId);
        List<DocumentRecord> GetRecordsByReceiptImport(int importId);
        void DeleteRecord(int recordId);
    }
}
