/*
 * Declares the account operations a client calls: registration, sign-in, session lookup, sign-off,
 * password reset and change, profile and contact preferences, a payment receipt, and order,
 * voucher and credit history. Registration, session lookup and sign-in all return the same
 * LoginResponseDTO shape.
 */
using DORRIMEX.CMS.Common.DTOs.Account;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IAccountService
    {
        Task<LoginResponseDTO> CreateAccount(RegisterRequestDTO requestDTO);
        Task<LoginResponseDTO> GetSession(string lang = "");
        Task<LoginResponseDTO> Login(string username, string password, bool keepLoggedIn);
        /// <summary>
        /// The nullable bool result allows a third answer besides yes and no.
        /// </summary>
        Task<bool?> CheckIfRegistered(string email);
 
        Task<string> LogOff(bool? allSessions);

        Task<bool> RequestPasswordReset(string emailAddress, string returnUrl);

        Task<string> ResetPassword(string resetToken, string password);

        Task<bool> ValidateResetPasswordToken(string resetToken);

        Task<bool> UpdateDataProtectionOption(int id, bool allow);

        Task<AccountInfoDTO> GetAccount();

        Task<bool> SaveAccount(AccountInfoDTO account);

        Task<bool> ChangePassword(ChangePasswordRequestDTO request);

        Task<ContactPreferencesDTO> GetContactPreferences();

        Task<bool> SaveContactPreferences(ContactPreferencesDTO contactPreferences);

        Task<bool> AccountAddressUsed(string email);

        Task<PaymentReceiptDTO> GetPaymentReceipt(Guid orderId);

        /// <summary>
        /// GetOrders and GetVouchers take an index and return a ListDTO, while GetCredits takes no
        /// index and returns a plain List.
        /// </summary>
        Task<ListDTO<OrderInfoDTO>> GetOrders(int index);

        Task<ListDTO<VoucherInfoDTO>> GetVouchers(int index);

        Task<List<CreditInfoDTO>> GetCredits();
    }
}
