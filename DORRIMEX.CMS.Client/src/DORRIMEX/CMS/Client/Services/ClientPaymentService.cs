/*
 * Client-side proxy for the server's payment API. Each method sends one POST to a route under
 * /api/Payment, keyed by an order or request Guid, and turns the reply into a DTO, a string or a
 * number. The relative routes rely on the injected HttpClient's BaseAddress, and no other state is
 * kept between calls. Errors are not thrown to the caller: a non-success status returns a sentinel
 * value, and only caught exceptions are logged.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services;

public class ClientPaymentService(HttpClient httpClient, ILogger<ClientPaymentService> logger) : IPaymentService
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly ILogger<ClientPaymentService> _logger = logger;

    /// <summary>
    /// Posts the DDC response as JSON and reads an AuthenticatePaymentResponseDTO from a success
    /// reply. Null covers both a non-success status and a caught exception, so the result alone
    /// can't tell them apart.
    /// </summary>
    public async Task<AuthenticatePaymentResponseDTO?> AuthenticatePaymentRequest(Guid requestId, ThreeDDDCResponseDTO ddcResponse)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/Authenticate/{requestId}", JsonContent.Create(ddcResponse));

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<AuthenticatePaymentResponseDTO>();
            }

            return null;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "AuthenticatePaymentRequest failed");
            return null;
        }
    }

    /// <summary>
    /// On success the server's reply text is returned verbatim, so the error strings share the same
    /// return channel as real results. Callers must compare against exactly "Network failure" (any
    /// non-success status, including a 4xx or 5xx from a reachable server) or "Unhandled error has
    /// occured" (exception).
    /// </summary>
    public async Task<string> CompletePaymentRequest(Guid requestId)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/Complete/{requestId}", null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }

            return "Network failure";
        }
        catch (Exception e)
        {
            _logger.LogError(e, "CompletePaymentRequest failed");
            return "Unhandled error has occured";
        }
    }

    /// <summary>
    /// Same contract and sentinel strings as CompletePaymentRequest, but posts to the
    /// CompleteRecurring route.
    /// </summary>
    public async Task<string> CompletePaymentRequestForRecurringPayment(Guid requestId)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/CompleteRecurring/{requestId}", null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }

            return "Network failure";
        }
        catch (Exception e)
        {
            _logger.LogError(e, "CompletePaymentRequest failed");
            return "Unhandled error has occured";
        }
    }

    /// <summary>
    /// Errors still return an object rather than null, with the sentinel text in Error, so check
    /// Error before reading the other fields.
    /// </summary>
    public async Task<PaymentRequestResponseDTO> GeneratePaymentRequest(Guid orderId, PaymentRequestDTO request)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/Generate/{orderId}", JsonContent.Create(request));

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<PaymentRequestResponseDTO>();
            }

            return new PaymentRequestResponseDTO() { Error = "Network failure" };
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GeneratePaymentRequest failed");
            return new PaymentRequestResponseDTO() { Error = "Unhandled error has occured" };
        }
    }

    /// <summary>
    /// Posts an empty body and reads the result as an AmountOutstandingDTO. Errors are reported
    /// through its Error property, as in GeneratePaymentRequest.
    /// </summary>
    public async Task<AmountOutstandingDTO> ProcessMoneyVouchersAndCredits(Guid orderId, Guid sessionId = new())
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/ProcessMoneyVouchersAndCredits/{orderId}", null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<AmountOutstandingDTO>();
            }

            return new AmountOutstandingDTO() { Error = "Network failure" };
        }
        catch (Exception e)
        {
            _logger.LogError(e, "ProcessMoneyVouchersAndCredits failed");
            return new AmountOutstandingDTO() { Error = "Unhandled error has occured" };
        }
    }

    /// <summary>
    /// Sends the challenge as JSON and returns the reply text, using the same sentinel strings as
    /// CompletePaymentRequest.
    /// </summary>
    public async Task<string> VerifyPaymentRequest(Guid requestId, ChallengeResponseDTO challenge)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/Verify/{requestId}", JsonContent.Create(challenge));

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }

            return "Network failure";
        }
        catch (Exception e)
        {
            _logger.LogError(e, "VerifyPaymentRequest failed");
            return "Unhandled error has occured";
        }
    }

    /// <summary>
    /// Returns the decimal parsed from the reply. Both a 500 response and a body that isn't a JSON
    /// number, such as "abc", give -1: the status check catches the first and the catch block
    /// catches the second.
    /// </summary>
    public async Task<decimal> UseCredit(Guid orderId)
    {
        try
        {
            var response = await _httpClient.PostAsync($"/api/Payment/Credit/{orderId}", null);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<decimal>();
            }

            return -1;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "UseCredit failed");
            return -1;
        }
    }

    public async Task<RedeemVoucherDTO?> UseVoucher(Guid orderId, string voucherCode)
    {
        try
        {
            // The voucher code is serialized as a JSON string, so ABC12 is sent as "ABC12" with
            // quotes. Null covers both failed statuses and exceptions.
            var response = await _httpClient.PostAsync($"/api/Payment/Voucher/{orderId}", JsonContent.Create(voucherCode));

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadFromJsonAsync<RedeemVoucherDTO>();
            }

            return null;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "UseVoucher failed");
            return null;
        }
    }
}
