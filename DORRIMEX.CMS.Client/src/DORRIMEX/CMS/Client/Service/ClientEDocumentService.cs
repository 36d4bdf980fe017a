/*
 * Fetches order documents from the server's web API. GetEDocument reads a JSON description of an
 * order's document. The three PDF methods build a route from an order, order item or print-job id
 * plus an ISO language, then share GetPdf, which returns the response body as a stream. A
 * non-success status yields null, and transport errors are not caught here.
 */
using DORRIMEX.CMS.Client.Services;
using DORRIMEX.CMS.Common.DTOs.eDocument;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Web;

namespace DORRIMEX.CMS.Client.Service
{
    /// <summary>
    /// Fetches the electronic document for an order through the server's web API.
    /// </summary>
    public class ClientEDocumentService : IEDocumentService
    {
        private readonly ILogger<ClientEDocumentService> _logger;
        private readonly HttpClient _httpClient;

        public ClientEDocumentService(HttpClient httpClient, ILogger<ClientEDocumentService> logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        /// <summary>
        /// Converted to Http.
        /// </summary>
        public async Task<eDocumentResponseDTO> GetEDocument(Guid orderId)
        {
            // No try/catch, so a failed connection throws to the caller instead of returning null.
            var response = await _httpClient.GetAsync($"/api/eDocument/{orderId}");
            if (response == null || !response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadFromJsonAsync<eDocumentResponseDTO>();
        }

        /// <summary>
        /// The whole-order route uses PdfAll, while the single-item route below uses Pdf with an
        /// order item id.
        /// </summary>
        public Task<Stream> GeneratePdfForOrder(Guid orderId, string isoLanguage) => GetPdf($"/api/eDocument/PdfAll/{orderId}/{isoLanguage}");

        public Task<Stream> GeneratePdfForOrderItem(Guid orderItemId, string isoLanguage) => GetPdf($"/api/eDocument/Pdf/{orderItemId}/{isoLanguage}");

        public Task<Stream> GeneratePdfFromPrintJobId(Guid printJobId, string isoLanguage) => GetPdf($"/api/eDocument/PrintJob/{printJobId}/{isoLanguage}");

        /// <summary>
        /// The document stream from the server; null on a non-success status, as GetEDocument.
        /// </summary>
        private async Task<Stream> GetPdf(string url)
        {
            var response = await _httpClient.GetAsync(url);
            if (response == null || !response.IsSuccessStatusCode)
            {
                return null;
            }

            // The response is not disposed here, so the caller owns the returned stream and should
            // dispose it.
            return await response.Content.ReadAsStreamAsync();
        }

    }
}
