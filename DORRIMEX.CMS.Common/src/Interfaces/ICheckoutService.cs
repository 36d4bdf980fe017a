/*
 * Declares the checkout calls, nearly all keyed by order id: CreateCheckout returns a string, and
 * the rest read or update a given order's checkout, covering the summary, delivery option and
 * addresses, discount codes, gift recipients, confirmation, the success page and a feedback
 * answer.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface ICheckoutService
    {
        Task<SummaryDTO> GetSummary();
        Task<CheckoutDTO> GetCheckout(Guid orderId);
        Task<string> CreateCheckout();
        Task<string> SetDeliveryOption(Guid orderId, Guid deliveryOptionId);
        Task<CheckoutSuccessDTO> GetCheckoutSuccess(Guid orderId);
        Task SaveFeedbackAnswer(Guid orderId, string answer, string additionalInfo);
        Task UpdateInvoiceAddress(Guid orderId, AddressDTO address);
        Task UpdateDeliveryAddress(Guid orderId, DeliveryInfoDTO address);
        Task<bool> ConfirmOrder(Guid orderId);

        /// <summary>
        /// Returns an ePromoCodeResult enum value rather than a bool, so callers can tell the
        /// possible outcomes apart.
        /// </summary>
        Task<ePromoCodeResult> AddDiscountCode(Guid orderId, string code);

        Task<bool> SaveRecipients(Guid orderId, List<GiftRecipientDTO> giftRecipients);
    }
}
