/*
 * Declares a payment sequence: a payment request is generated for an order id, then authenticated,
 * verified and completed by request id. Credit, vouchers and money vouchers are applied to an
 * order through separate calls.
 */
using DORRIMEX.CMS.Common.DTOs.Checkout;
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IPaymentService
    {
        Task<PaymentRequestResponseDTO> GeneratePaymentRequest(Guid orderId, PaymentRequestDTO request);
        Task<AuthenticatePaymentResponseDTO> AuthenticatePaymentRequest(Guid requestId, ThreeDDDCResponseDTO ddcResponse);
        Task<string> VerifyPaymentRequest(Guid requestId, ChallengeResponseDTO challengeResponse);

        /// <summary>
        /// sessionId defaults to Guid.Empty through default.
        /// </summary>
        Task<AmountOutstandingDTO> ProcessMoneyVouchersAndCredits (Guid orderId, Guid sessionId = default);

        Task<string> CompletePaymentRequest(Guid requestId);
        Task<decimal> UseCredit(Guid orderId);
        Task<RedeemVoucherDTO> UseVoucher(Guid orderId, string voucherCode);



    }
}
