namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Severity of a toast message.
    /// </summary>
    public enum ToastLevel
    {
        Info,
        Success,
        Warning,
        Error,
        // The names the callers use for the same levels.
        Information = Info,
        success = Success,
        warning = Warning,
        error = Error,
        Fatal = Error
    }
}
