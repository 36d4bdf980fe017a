namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Anonymous is 0, so it is the default value.
    /// </summary>
    public enum eLoginStatus
    {
        Anonymous,
        Active,
        NotFound,
        InvalidCredentials,
        AwaitingEmailConfirmation,
        Error
    }
}
