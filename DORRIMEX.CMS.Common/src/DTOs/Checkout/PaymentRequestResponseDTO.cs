/*
 * Defines the result shapes around a payment request: a response with an optional Id, an Error
 * string and optional nested objects, an outstanding-amount result, and a voucher result tagged
 * with ePaymentRequestResponse. ChallengeDTO is used by both PaymentRequestResponseDTO and
 * AuthenticatePaymentResponseDTO, so changing its fields changes both.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class PaymentRequestResponseDTO
    {
        /// <summary>
        /// Nullable, so a response without an identifier stays distinct from Guid.Empty.
        /// </summary>
        public Guid? Id { get; set; }
        public string Error { get; set; }
        public DeviceDataCollectionDTO DDC { get; set; }
        public ChallengeDTO Challenge { get; set; }
    }

    public class DeviceDataCollectionDTO
    {
        public string JWT { get; set; }
        public string Url { get; set; }
        public string Bin { get; set; }
    }

    public class AmountOutstandingDTO
    {
        public decimal AmountOutstanding { get; set; }
        public string Error { get; set; }
    }

    public class ThreeDDDCResponseDTO
    {
        public string MessageType { get; set; }
        public string SessionId { get; set; }
        public bool Status { get; set; }
        public string UserAgent { get; set; }
        public string AcceptHeader { get; set; }
        public string BaseUrl { get; set; }
    }

    public class AuthenticatePaymentResponseDTO
    {
        public string Outcome { get; set; }
        public ChallengeDTO Challenge { get; set; }
    }

    public class ChallengeDTO
    {
        public string Reference { get; set; }
        public string Url { get; set; }
        public string Jwt { get; set; }
    }

    public class ChallengeResponseDTO
    {
        public string TransactionID { get; set; }
        public string MD { get; set; }
    }

    public class RedeemVoucherDTO
    {
        public decimal AmountOutstanding { get; set; }
        public ePaymentRequestResponse Result { get; set; }
    }
}
