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
        Error
    }
}
