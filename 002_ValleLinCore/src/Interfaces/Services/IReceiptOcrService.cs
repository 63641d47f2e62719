using System.Threading.Tasks;
using ValleLin.Core.Models.Receipt;

namespace ValleLin.Core.Interfaces.Services
{
    /// <summary>
    /// OCR for receipt images; vendorHint is optional.
    /// </summary>
    public interface IReceiptOcrService
    {
        /// <summary>
        /// Run OCR on raw image bytes, return structured fields. One call per scan.
        /// </summary>
        Task<ReceiptOcrResult> ExtractAsync(byte[] imageBytes, string vendorHint = null);

        /// <summary>Provider identifier for logging and audit. e.g. "GoogleVision".</summary>
        string ProviderName { get; }
    }
}
