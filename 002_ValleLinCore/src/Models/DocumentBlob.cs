/*
 * Stores one uploaded file's bytes with its type, name, size, optional hash and pixel size.
 * MimeType defaults to JPEG and CreatedUtc to the time the object is created.
 */
namespace ValleLin.Core.Models;

public class DocumentBlob
{
    public int DocumentBlobId { get; set; }
    public byte[]? ContentBytes { get; set; }
    public string MimeType { get; set; } = "image/jpeg";
    public string FileName { get; set; } = null!;
    public long FileSizeBytes { get; set; }
    public string? Sha256Hash { get; set; }
    public int? WidthPx { get; set; }
    public int? HeightPx { get; set; }
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
}
