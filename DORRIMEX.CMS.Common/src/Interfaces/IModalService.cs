/*
 * Declares a modal dialog service: Show and ShowError return a bool, and the OnShowModalEvent
 * handler takes the same title, message and button texts plus an isError flag.
 */
namespace DORRIMEX.CMS.Common.Interfaces
{
    public delegate Task<bool> ShowModalEventHandler(string title, string message, bool isError = false, string actionText = null, string cancelText = null);

    public interface IModalService
    {
        event ShowModalEventHandler OnShowModalEvent;
        Task<bool> Show(string title, string message, string actionText = null, string cancelText = null);
        Task<bool> ShowError(string title, string message);
    }
}
