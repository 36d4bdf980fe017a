/*
 * Declares fetching an order's e-document and generating PDFs as a Stream by order, order item or
 * print job id, each in a given ISO language.
 */
using DORRIMEX.CMS.Common.DTOs.eDocument;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IEDocumentService
    {
        Task<eDocumentResponseDTO> GetEDocument(Guid orderId);

        Task<Stream> GeneratePdfForOrder(Guid orderId, string isoLanguage);

        Task<Stream> GeneratePdfForOrderItem(Guid orderItemId, string isoLanguage);
        Task<Stream> GeneratePdfFromPrintJobId(Guid printJobId, string isoLanguage);
    }
}
