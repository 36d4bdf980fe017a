/*
 * Declares toast notifications: a synchronous show call and an async one, an immediate hide, and
 * three events that subscribers can handle.
 */
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.Interfaces
{
    public interface IToastService
    {
        /// <summary>
        /// The level defaults to Success and autoHideSeconds to 2.
        /// </summary>
        void ShowToast(string message, ToastLevel level = ToastLevel.Success, int autoHideSeconds = 2, bool showCloseButton = false);
        /// <summary>
        /// Unlike ShowToast, this call gives level no default, so callers must pass it.
        /// </summary>
        Task ShowToastAsync(string message, ToastLevel level, int secondsToDisplay = 2, bool showCloseButton = false);

        event Action<string, ToastLevel, bool> OnShow;
        event Action OnHide;
        event EventHandler<bool> OnToastShow;
        void HideNow();
    }
}
