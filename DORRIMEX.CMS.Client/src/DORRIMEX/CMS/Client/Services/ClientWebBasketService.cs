/*
 * Client-side basket service that sends basket operations to a server API over the injected
 * HttpClient and raises events so UI code can react to the result. Most changes (package, track
 * entry, empty, remove) send a request and then call GetBasketExt, which GETs the current basket
 * and passes it to OnBasketUpdated. The variant adders and ChangeQuantity instead pass on the
 * basket returned in their own response. Failures are logged and turned into false, an Error
 * result, -1 or null rather than thrown. The Notify methods only relay UI signals to subscribers,
 * with a null sender.
 */
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;

namespace DORRIMEX.CMS.Client.Services;

public class ClientWebBasketService : IWebBasketService
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<ClientWebBasketService> _logger;

    /// <summary>
    /// Awaited by the service, and receives the basket, which is null when a fetch failed, plus the
    /// fromInitialized flag given to GetBasketExt.
    /// </summary>
    public event BasketUpdatedEventHandler OnBasketUpdated;
    public event AsyncEventHandler<bool> OnBasketSideMenuOpen;
    public event EventHandler OnBasketQuantityChanged;
    public event BasketShowOptionalExtrasEventHandler OnBasketShowOptionalExtras;

    /// <summary>
    /// Invoked without a null check, so a subscriber must be attached before this is called.
    /// </summary>
    public void NotifySideMenuOpen(bool open)
    {
        OnBasketSideMenuOpen.Invoke(null, open);
    }

    public void NotifyQuantityChanged()
    {
        OnBasketQuantityChanged.Invoke(null, null);
    }

    /// <summary>
    /// Unlike the two notifiers above, this one does nothing when no one has subscribed.
    /// </summary>
    public void NotifyBasketShowOptionalExtra(BasketItemDTO item)
    {
        if (OnBasketShowOptionalExtras != null)
            OnBasketShowOptionalExtras.Invoke(item);
    }

    public ClientWebBasketService(HttpClient httpClient, ILogger<ClientWebBasketService> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task<bool> AddPackage(Guid eventId, VehicleApplicationDTO vehicle)
    {
        try
        {
            var result = await _httpClient.PostAsync($"/api/Basket/AddPackage/{eventId}", JsonContent.Create(vehicle));
            // True is returned only for a success status; the refresh below cannot turn it into
            // false, because GetBasketExt catches its own exceptions.
            if (!result.IsSuccessStatusCode)
                return false;

            await GetBasketExt(false);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Basket AddPackage failed");
            return false;
        }
    }

    public async Task<AddToBasketResponseDTO> AddTrackEntry(Guid groupId, ProductVariantDTO variant)
    {
        try
        {
            // Only four fields are copied into the request body, and Id is not among them, unlike
            // AddProductVariant. Any other properties of the caller's variant stay at their
            // defaults.
            ProductVariantDTO data = new ProductVariantDTO
            {
                ItemId = variant.ItemId,
                QuantityRequired = variant.QuantityRequired,
                ParentBasketItemId = variant.ParentBasketItemId,
                AdditionalInfoEx = variant.AdditionalInfoEx
            };

            HttpResponseMessage response = await _httpClient.PostAsync($"/api/Basket/AddTrackEntry/{groupId}", JsonContent.Create(data));
            if (!response.IsSuccessStatusCode)
            {
                return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
            }

            // The server's result is returned as read, and the basket is then fetched again, so
            // OnBasketUpdated fires even when the result is not Success.
            AddToBasketResponseDTO result = await response.Content.ReadFromJsonAsync<AddToBasketResponseDTO>();
            await GetBasketExt(false);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Basket Add Track Entry failed");
            return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
        }
    }

    /// <summary>
    /// Listeners are told on every completed call: when the status is not a success, they receive a
    /// null basket, so handlers must accept null. The fromInitialized flag is passed through
    /// unchanged.
    /// </summary>
    public async Task<BasketDTO> GetBasketExt(bool fromInitialized = false)
    {
        try
        {
            BasketDTO basket = null;
            HttpResponseMessage response = await _httpClient.GetAsync($"/api/Basket/Get");
            if (response.IsSuccessStatusCode)
            {
                basket = await response.Content.ReadFromJsonAsync<BasketDTO>();
            }
            if (OnBasketUpdated != null)
                await OnBasketUpdated.Invoke(basket, fromInitialized);
            return basket;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetBasketExt failed");
            return null;
        }
    }

    public async Task EmptyBasket()
    {
        try
        {
            var response = await _httpClient.DeleteAsync($"/api/Basket");
            // The basket is reloaded whatever status the DELETE returned, so the page shows the
            // server's actual state.
            await GetBasketExt(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "EmptyBasket failed");
        }
    }

    public async Task<AddToBasketResponseDTO> AddProductVariant(ProductVariantDTO variant, string promoCode = "")
    {
        try
        {
            ProductVariantDTO data = new ProductVariantDTO
            {
                Id = variant.Id,
                ItemId = variant.ItemId,
                QuantityRequired = variant.QuantityRequired,
                ParentBasketItemId = variant.ParentBasketItemId,
                AdditionalInfoEx = variant.AdditionalInfoEx
            };

            // promoCode is appended as given; the default empty string still produces
            // "?promoCode=" with an empty value.
            HttpResponseMessage response = await _httpClient.PostAsync($"/api/Basket/AddProductVariant?promoCode=" + promoCode, JsonContent.Create(data));
            if (response.IsSuccessStatusCode)
            {
                AddToBasketResponseDTO result = await response.Content.ReadFromJsonAsync<AddToBasketResponseDTO>();
                // Listeners are updated only on Success, and with the basket carried in the
                // response rather than one from a fresh GET.
                if (result.Result == eAddBasketResult.Success && OnBasketUpdated != null)
                    await OnBasketUpdated.Invoke(result.Basket, false);
                return result;
            }
            return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AddProductVariant failed");
            return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
        }
    }

    public async Task<AddToBasketResponseDTO> AddProductVariants(List<ProductVariantDTO> productVariants, string promoCode = "")
    {
        try
        {
            // Each variant is copied to the same five fields as in AddProductVariant; an empty
            // list posts an empty JSON array.
            List<ProductVariantDTO> data = new List<ProductVariantDTO>();
            foreach (ProductVariantDTO product in productVariants)
            {
                data.Add(new ProductVariantDTO
                {
                    Id = product.Id,
                    ItemId = product.ItemId,
                    QuantityRequired = product.QuantityRequired,
                    ParentBasketItemId = product.ParentBasketItemId,
                    AdditionalInfoEx = product.AdditionalInfoEx
                });
            }

            HttpResponseMessage response = await _httpClient.PostAsync($"/api/Basket/ProductVariants?promoCode=" + promoCode, JsonContent.Create(data));
            if (response.IsSuccessStatusCode)
            {
                AddToBasketResponseDTO result = await response.Content.ReadFromJsonAsync<AddToBasketResponseDTO>();
                if (result.Result == eAddBasketResult.Success && OnBasketUpdated != null)
                    await OnBasketUpdated.Invoke(result.Basket, false);
                return result;
            }
            return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AddProductVariants failed");
            return new AddToBasketResponseDTO { Result = eAddBasketResult.Error };
        }
    }

    public async Task RemoveItem(Guid id)
    {
        try
        {
            // The DELETE's status is not checked; the refresh runs either way so listeners see the
            // server's current basket.
            await _httpClient.DeleteAsync($"/api/Basket/{id}");
            await GetBasketExt(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "RemoveItem failed");
        }
    }

    /// <summary>
    /// The quantity goes into the URL path, and the PUT has no body. The returned basket is the one
    /// the server sends back, and listeners are updated only when its Result is Success.
    /// </summary>
    public async Task<BasketDTO> ChangeQuantity(Guid id, int quantity)
    {
        BasketDTO basket = null;
        try
        {
            HttpResponseMessage response = await _httpClient.PutAsync($"/api/Basket/Change/{id}/{quantity}", null);
            if (response.IsSuccessStatusCode)
            {
                basket = await response.Content.ReadFromJsonAsync<BasketDTO>();
            }
            if (basket.Result == eAddBasketResult.Success)
                await OnBasketUpdated.Invoke(basket, false);
            return basket;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ChangeQuantity failed");
            // On failure, subscribers receive null, as in GetBasketExt. The method returns
            // whatever basket was read before the exception, which is null if none was.
            await OnBasketUpdated.Invoke(null, false);
            return basket;
        }
    }

    public async Task UpdateAdditionalInfoEx(BasketItemDTO item)
    {
        try
        {
            // Only Id and AdditionalInfoEx are sent. The response is ignored, and no refresh or
            // event follows, so listeners are not told of this change.
            BasketItemDTO data = new BasketItemDTO()
            {
                Id = item.Id,
                AdditionalInfoEx = item.AdditionalInfoEx
            };
            await _httpClient.PutAsync($"/api/Basket/AdditionalInfoEx", JsonContent.Create(data));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "UpdateAdditionalInfoEx failed");
        }
    }

    public async Task<int> AddReservation(Guid itemId, ReservationRequestDTO reservationRequest)
    {
        try
        {
            HttpResponseMessage response = await _httpClient.PostAsync($"/api/Basket/Reservation/{itemId}", JsonContent.Create(reservationRequest));
            if (response.IsSuccessStatusCode)
            {
                // The integer in the response body is returned as is; -1 stands for both a
                // non-success status and an exception, so callers cannot tell those two cases
                // apart.
                return await response.Content.ReadFromJsonAsync<int>();
            }
            return -1;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AddReservation failed");
            return -1;
        }
    }
}
