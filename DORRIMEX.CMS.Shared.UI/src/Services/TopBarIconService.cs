using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Shared.UI.Services;

/// <summary>
/// Lets a page put its own basket icon or contact text into the header bar. The header bars render
/// BasketIcon and ContactUs when set and re-render on OnRefresh, which a page raises through
/// NotifyOnRefresh after changing them.
/// </summary>
public class TopBarIconService
{
    public RenderFragment BasketIcon { get; set; }
    public RenderFragment ContactUs { get; set; }

    public event EventHandler OnRefresh;

    public void NotifyOnRefresh() => OnRefresh?.Invoke(this, EventArgs.Empty);
}
