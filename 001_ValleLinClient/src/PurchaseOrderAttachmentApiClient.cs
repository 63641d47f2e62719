/*
 * Handles purchase-order attachments: listing, multipart upload, raw byte download and deletion.
 * Upload and Download call the HttpClient directly inside RunSync, which turns the async lambda
 * into the method's plain return value. The other members go through the shared ApiClientBase
 * helpers.
 */
using System.Net.Http.Json;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Lists, uploads, downloads and deletes vendor-document attachments of a purchase order.
/// </summary>
public sealed class PurchaseOrderAttachmentApiClient : ApiClientBase
{
    public PurchaseOrderAttachmentApiClient(HttpClient http) : base(http) { }

    public List<PurchaseOrderAttachment> GetAll(int purchaseOrderId) =>
        GetList<PurchaseOrderAttachment>($"api/purchase-orders/{purchaseOrderId}/attachments");

    /// <summary>
    /// The form sends the bytes as part "file" under fileName with the given MIME type.
    /// documentKind defaults to "vendor_document", and notes is added only when non-blank.
    /// </summary>
    public PurchaseOrderAttachment Upload(int purchaseOrderId, byte[] content, string fileName,
        string mimeType, string? documentKind, string? notes) =>
        RunSync(async () =>
        {
            using var form = new MultipartFormDataContent();
            using var file = new ByteArrayContent(content);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            form.Add(file, "file", fileName);
            form.Add(new StringContent(documentKind ?? "vendor_document"), "documentKind");
            if (!string.IsNullOrWhiteSpace(notes)) form.Add(new StringContent(notes), "notes");

            using var response = await _http.PostAsync($"api/purchase-orders/{purchaseOrderId}/attachments", form).ConfigureAwait(false);
            // A failed upload throws InvalidOperationException. Its message is ExtractErrorDetail
            // applied to the response body, so the server's error text reaches the caller.
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(ExtractErrorDetail(
                    await response.Content.ReadAsStringAsync().ConfigureAwait(false)));
            }

            // A success response whose JSON deserializes to null is also treated as a failure, so
            // Upload never returns null.
            return await response.Content.ReadFromJsonAsync<PurchaseOrderAttachment>().ConfigureAwait(false)
                   ?? throw new InvalidOperationException("The attachment upload returned no record.");
        });

    /// <summary>
    /// GetByteArrayAsync throws HttpRequestException on a non-success status, so a missing record
    /// surfaces as an exception rather than as empty bytes.
    /// </summary>
    public byte[] Download(int purchaseOrderId, int recordId) =>
        RunSync(async () => await _http.GetByteArrayAsync($"api/purchase-orders/{purchaseOrderId}/attachments/{recordId}/content").ConfigureAwait(false));

    public void DeleteAttachment(int purchaseOrderId, int recordId) =>
        Delete($"api/purchase-orders/{purchaseOrderId}/attachments/{recordId}");
}
