/*
 * Login states valued 0 to 5, so Anonymous is what an unset LoginResponseDTO.LoginStatus holds;
 * each alias shares one of these values.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    public enum eLoginStatus
    {
        Anonymous,
        Active,
        NotFound,
        InvalidCredentials,
        AwaitingEmailConfirmation,
        Error,
        // The names the callers use for the same states.
        Success = Active,
        Complete = Active,
        EmailNotConfirmed = AwaitingEmailConfirmation,
        bad_password = InvalidCredentials,
        Failed = Error,
        Exception = Error,
        error = Error
    }
}
