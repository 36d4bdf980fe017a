/*
 * Calls the checkout API for orders: reading the summary, creating a checkout, reading it back,
 * setting delivery, addresses, recipients and discount codes, confirming the order and recording
 * feedback. Every method catches exceptions, logs them with its own name and either returns a
 * neutral value (null, false or ErrorUNKNOWN) or simply completes. As a result, callers never see
 * an exception from this class. CreateCheckout is the one place that reads error codes from a
 * plain-text body and shows a toast through the injected toast service.
 */
using DORRIMEX.CMS.Common.DTOs.Catalog;
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Enumerations;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace DORRIMEX.CMS.Client.Services
{
    public class ClientCheckoutService : ICheckoutService
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<ClientCheckoutService> _logger;
        private readonly IToastService _toastService;

        public ClientCheckoutService(HttpClient httpClient, ILogger<ClientCheckoutService> logger, IToastService toastService)
        {
            _httpClient = httpClient;
            _logger = logger;
            _toastService = toastService;
        }

        public async Task<SummaryDTO?> GetSummary()
        {
            try
            {
                // A non-success status returns null just as a thrown exception does, so callers
                // cannot tell the two apart.
                var response = await _httpClient.GetAsync("/api/Checkout/Summary");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<SummaryDTO>();
                }
                else return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetSummary)} failed");
                return null;
            }
        }

        public async Task<String?> CreateCheckout()
        {
            try
            {
                // Posts with no body and reads the reply as plain text rather than JSON.
                var response = await _httpClient.PostAsync("/api/Checkout", null);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // A body that starts with "ERR" is an error code. Every "ERR" in it is
                    // stripped and the switch runs on what remains, so "ERR2" becomes "2" and
                    // shows the session-expired toast. An unknown code such as "ERR9" returns null
                    // with no toast.
                    if (result.StartsWith("ERR"))
                    {
                        switch (result.Replace("ERR", ""))
                        {
                            case "1":
                                _toastService.ShowToast("Unfortunately it looks like your basket might have expired. Please refresh the page and try agan", Common.Enumerations.ToastLevel.Error, 2, false);
                                return null;
                            case "2":
                                _toastService.ShowToast("Unfortunately it looks like your session might have expired. Please refresh the page and try agan", Common.Enumerations.ToastLevel.Error, 2, false);
                                return null;
                            default:
                                return null;
                        }
                    }
                    // Any other non-empty body is returned as the result, while an empty body or a
                    // non-success status yields null.
                    if (!String.IsNullOrEmpty(result))
                    {
                        return result;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(CreateCheckout)} failed");
                return null;
            }
        }

        public async Task<CheckoutDTO?> GetCheckout(Guid orderId)
        {
            try
            {
                // The orderId is placed straight into the route, and GetCheckoutSuccess uses the
                // Success/ sub-route the same way.
                var response = await _httpClient.GetAsync($"/api/Checkout/{orderId}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<CheckoutDTO>();
                }
                else return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetCheckout)} failed");
                return null;
            }
        }

        public async Task<String?> SetDeliveryOption(Guid orderId, Guid deliveryId)
        {
            try
            {
                // The delivery id is sent as a JSON body and the raw response text is returned
                // without parsing.
                var response = await _httpClient.PutAsync($"/api/Checkout/Delivery/{orderId}", JsonContent.Create(deliveryId));

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }
                else return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(SetDeliveryOption)} failed");
                return null;
            }
        }

        public async Task<CheckoutSuccessDTO?> GetCheckoutSuccess(Guid orderId)
        {
            try
            {
                var response = await _httpClient.GetAsync($"/api/Checkout/Success/{orderId}");
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<CheckoutSuccessDTO>();
                }
                else return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetCheckoutSuccess)} failed");
                return null;
            }
        }


        public async Task SaveFeedbackAnswer(Guid orderId, string answer, string additionalInfo)
        {
            try
            {
                // The answer and the extra detail are posted together as one FeedbackAnswerDTO.
                // The method completes the same way whatever status comes back, and only a thrown
                // exception is logged.
                var model = new FeedbackAnswerDTO() { Answer = answer, AdditionalInfo = additionalInfo };

                var response = await _httpClient.PostAsync($"/api/Checkout/FeedbackAnswer/{orderId}", JsonContent.Create(model));
                var success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(SaveFeedbackAnswer)} failed");
            }
        }

        /// <summary>
        /// Like SaveFeedbackAnswer, this does not report the status back, and UpdateDeliveryAddress
        /// follows the same pattern with a DeliveryInfoDTO.
        /// </summary>
        public async Task UpdateInvoiceAddress(Guid orderId, AddressDTO address)
        {
            try
            {
                var response = await _httpClient.PutAsync($"/api/Checkout/InvoiceAddress/{orderId}", JsonContent.Create(address));
                var success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(UpdateInvoiceAddress)} failed");
            }
        }

        public async Task UpdateDeliveryAddress(Guid orderId, DeliveryInfoDTO address)
        {
            try
            {
                var response = await _httpClient.PutAsync($"/api/Checkout/DeliveryAddress/{orderId}", JsonContent.Create(address));
                var success = response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(UpdateDeliveryAddress)} failed");
            }
        }

        public async Task<bool> ConfirmOrder(Guid orderId)
        {
            try
            {
                var response = await _httpClient.PutAsync($"/api/Checkout/{orderId}", null);
                // A true result needs both a success status and a body that reads as true. Because
                // && short-circuits, the body is not read when the status failed.
                return response.IsSuccessStatusCode && await response.Content.ReadFromJsonAsync<bool>();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(ConfirmOrder)} failed");
                return false;
            }
        }

        public async Task<ePromoCodeResult> AddDiscountCode(Guid orderId, string code)
        {
            try
            {
                // The code is sent as a JSON string body and the result is read back as an
                // ePromoCodeResult. A failed status and an exception both map to ErrorUNKNOWN.
                var response = await _httpClient.PutAsync($"/api/Checkout/DiscountCode/{orderId}", JsonContent.Create(code));
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadFromJsonAsync<ePromoCodeResult>();
                }
                else return ePromoCodeResult.ErrorUNKNOWN;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(AddDiscountCode)} failed");
                return ePromoCodeResult.ErrorUNKNOWN;
            }
        }

        public async Task<bool> SaveRecipients(Guid orderId, List<GiftRecipientDTO> giftRecipients)
        {
            try
            {
                // Posts the whole recipient list, and the same two-part rule as in ConfirmOrder
                // decides the bool.
                var response = await _httpClient.PostAsync($"/api/Checkout/Recipients/{orderId}", JsonContent.Create(giftRecipients));
                return response.IsSuccessStatusCode && await response.Content.ReadFromJsonAsync<bool>();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(SaveRecipients)} failed");
                return false;
            }
        }
    }
}
