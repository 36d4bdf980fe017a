using DORRIMEX.CMS.Common.Interfaces;

namespace DORRIMEX.CMS.Shared.UI.Services;

/// <summary>
/// Asks the layout's global _Modal (IsGlobal) to show a dialog and returns the user's choice. With
/// no global modal on the page the answer is false.
/// </summary>
public class ModalService : IModalService
{
    public event ShowModalEventHandler OnShowModalEvent;

    public Task<bool> Show(string title, string message, string actionText = null, string cancelText = null) =>
        OnShowModalEvent?.Invoke(title, message, false, actionText, cancelText) ?? Task.FromResult(false);

    public Task<bool> ShowError(string title, string message) =>
        OnShowModalEvent?.Invoke(title, message, true) ?? Task.FromResult(false);
}
