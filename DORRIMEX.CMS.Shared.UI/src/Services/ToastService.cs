/*
 * Shows a toast by raising OnShow and OnToastShow(true), then starts an unawaited delay that
 * raises OnHide and OnToastShow(false) unless cancelled first. The _countdown field holds the
 * source of the latest delay, so ShowToast and HideNow can cancel it and only the newest delay can
 * reach Hide.
 */
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;

namespace DORRIMEX.CMS.Shared.UI.Services;

/// <summary>
/// Raises the toast that _Toast shows and hides it again after the seconds given. A new toast
/// replaces the one showing and restarts the countdown.
/// </summary>
public class ToastService : IToastService
{
    public event Action<string, ToastLevel, bool> OnShow;
    public event Action OnHide;
    public event EventHandler<bool> OnToastShow;

    private CancellationTokenSource _countdown;

    public void ShowToast(string message, ToastLevel level = ToastLevel.Success, int autoHideSeconds = 2, bool showCloseButton = false)
    {
        _countdown?.Cancel();
        // The local keeps this call's source for its own delay, while _countdown is the one the
        // next call or HideNow cancels.
        var countdown = _countdown = new CancellationTokenSource();

        OnShow?.Invoke(message, level, showCloseButton);
        OnToastShow?.Invoke(this, true);

        // Not awaited, so ShowToast returns at once; with autoHideSeconds 2 the toast hides about
        // two seconds later.
        _ = HideAfter(autoHideSeconds, countdown.Token);
    }

    public Task ShowToastAsync(string message, ToastLevel level, int secondsToDisplay = 2, bool showCloseButton = false)
    {
        ShowToast(message, level, secondsToDisplay, showCloseButton);
        return Task.CompletedTask;
    }

    public void HideNow()
    {
        _countdown?.Cancel();
        Hide();
    }

    private async Task HideAfter(int seconds, CancellationToken token)
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(seconds), token);
        }
        catch (TaskCanceledException)
        {
            // A cancelled delay returns without hiding, so an older toast's timer never hides a
            // newer toast.
            return;
        }
        Hide();
    }

    private void Hide()
    {
        OnHide?.Invoke();
        OnToastShow?.Invoke(this, false);
    }
}
