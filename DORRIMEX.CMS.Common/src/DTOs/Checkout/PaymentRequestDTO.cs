/*
 * Carries a session reference string and a card holder name together.
 */
namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class PaymentRequestDTO
    {
        public string SessionHRef { get; set; }

        public string CardHolderName { get; set; }
    }
}
