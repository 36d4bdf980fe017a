/*
 * Collects the checkout state for one order: amounts, addresses, basket, delivery and payment
 * lists, and validation errors, and lets listeners subscribe to two change events. Setting
 * ValidationErrors or AmountOutstanding raises nothing by itself; code that changes them calls the
 * matching Notify method to fire the event.
 */
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.DTOs.Consumer;
using System;
using System.Collections.Generic;


namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class CheckoutDTO
    {
        public Guid OrderId { get; set; }

        public string CardHolderName { get; set; }

        public decimal AmountOutstanding { get; set; }

        public decimal TotalCreditAvailable { get; set; }

        public List<AdditionalTandCsDTO> TandCs { get; set; }

        public List<DeliveryOptionDTO> DeliveryOptions_Postage { get; set; }

        public bool PostingElectronicItems { get; set; }

        public AddressDTO DeliveryAddress { get; set; }

        public string DeliveryName { get; set; }

        public List<InstallmentDTO> Installments { get; set; }

        public string? IntergrationKey { get; set; }

        public string? IntergrationUrl { get; set; }

        public BasketDTO Basket { get; set; }

        public AddressDTO InvoiceAddress { get; set; }

        public List<PromoCodeDTO> PromoCodesApplied { get; set; }

        public List<PreAuthPaymentDTO> PreAuthedPayments { get; set; }

        public List<GiftRecipientDTO> GiftRecipients { get; set; }

        public List<string> ValidationErrors { get; set; }

        /// <summary>
        /// Raised only through NotifyValidationUpdates.
        /// </summary>
        public event EventHandler OnValidationUpdates;

        public event EventHandler OnRefreshAmountOutstanding;

        public void NotifyValidationUpdates()
        {
            // Sender and event args are both null, so handlers must read state through their own
            // reference to this object; with no subscribers the ?. makes the call a no-op.
            OnValidationUpdates?.Invoke(null, null);
        }

        public void NotifyAmountOutstanding()
        {
            OnRefreshAmountOutstanding?.Invoke(null, null);
        }

        public class PromoCodeDTO
        {
            public string Code { get; set; }
            public string Description { get; set; }
        }

        public class PreAuthPaymentDTO
        {
            public string Type { get; set; }
            public decimal Amount { get; set; }
        }
    }
}
