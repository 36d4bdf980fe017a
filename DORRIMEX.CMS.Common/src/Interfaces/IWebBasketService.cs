/*
 * Declares the web basket: adding packages, track entries and product variants, reading and
 * emptying the basket, changing quantities, removing items, updating additional info and adding
 * reservations. It also exposes four events; three of them have a Notify method whose argument
 * matches the event's, for side menu opening, quantity changes and showing optional extras.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.Product;

namespace DORRIMEX.CMS.Common.Interfaces
{
    /// <summary>
    /// The fromInitialized flag has the same name as the GetBasketExt parameter, which defaults to
    /// false.
    /// </summary>
    public delegate Task BasketUpdatedEventHandler(BasketDTO basket, bool fromInitialized);

    public delegate void BasketShowOptionalExtrasEventHandler(BasketItemDTO basketItem);

    public interface IWebBasketService
    {
        event BasketUpdatedEventHandler OnBasketUpdated;
        event AsyncEventHandler<bool> OnBasketSideMenuOpen;

        event EventHandler OnBasketQuantityChanged;

        event BasketShowOptionalExtrasEventHandler OnBasketShowOptionalExtras;

        void NotifySideMenuOpen(bool open);
        void NotifyQuantityChanged();
        void NotifyBasketShowOptionalExtra(BasketItemDTO item);

        Task<bool> AddPackage(Guid eventId, VehicleApplicationDTO vehicleApplication);
        Task<AddToBasketResponseDTO> AddTrackEntry(Guid groupId, ProductVariantDTO productVariant);
        Task<BasketDTO> GetBasketExt(bool fromInitialized = false);

        Task EmptyBasket();

        Task<AddToBasketResponseDTO> AddProductVariant(ProductVariantDTO productVariant, string promoCode = "");

        Task<AddToBasketResponseDTO> AddProductVariants(List<ProductVariantDTO> productVariants, string promoCode = "");

        /// <summary>
        /// Returns a BasketDTO, while RemoveItem returns nothing.
        /// </summary>
        Task<BasketDTO> ChangeQuantity(Guid id, int quantity);

        Task RemoveItem(Guid id);

        Task UpdateAdditionalInfoEx(BasketItemDTO item);

        Task<int> AddReservation(Guid itemId, ReservationRequestDTO reservationRequest);
    }
}
