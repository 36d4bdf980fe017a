/*
 * On each parameter update, finds the first EventApply widget on the current page through the
 * injected website service, keeps it in _eventApply and turns off its ShouldRender flag.
 */
using System.Linq;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Pages;

public partial class _EventApply
{
    [Parameter]
    public string PageUrl { get; set; }

    private EventApply _eventApply
    {
        get;
        set;
    }

    protected override void OnParametersSet()
    {
        // A missing page or an empty widget list returns early and keeps the previous _eventApply.
        if ((WebsiteService?.WebPage?.Page?.Widgets.Count ?? 0) == 0)
        {
            return;
        }

        // If the list has widgets but none is an EventApply, the field becomes null rather than
        // keeping its previous value.
        _eventApply = WebsiteService?.WebPage.Page.Widgets.OfType<EventApply>().FirstOrDefault();

        if (_eventApply is not null)
        {
            _eventApply.ShouldRender = false;
        }
    }

    [Inject] IWebsiteService WebsiteService { get; set; }
    [Inject] IWebBasketService BasketService { get; set; }
}
