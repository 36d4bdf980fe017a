/*
 * Renders a checkout link that is styled as disabled until the basket holds an application; on
 * click it sends the user onward by one of two routes chosen by the widget. The _saving flag
 * blocks repeat clicks and changes the label to Loading while the work runs. On the old-site
 * route, a checkout id comes from the display car service and is put, together with the encoded
 * next-step URL, into a portal path. On the other route, the widget's NextStepUrl is followed
 * directly. Each failure shows an error toast, resets _saving and returns.
 */
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _ApplicationContinueButton : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }

    [Parameter] public EventApply Widget { get; set; }
    
    [Parameter] public bool AnyApplicationsInBasket { get; set; }

    private bool _saving;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "a");
        // The disabled class only affects styling, so OnClickNext repeats the same check and
        // ignores a click even if the styling does not block it.
        builder.AddAttribute(1, "class", "button next-step expanded " + (AnyApplicationsInBasket && !_saving ? "" : "disabled"));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNext));
        if (AnyApplicationsInBasket)
        {
            if (_saving)
                builder.AddMarkupContent(3, "<span>Loading...</span>");
            else
                builder.AddMarkupContent(4, "<span>Go to Checkout</span>");

            builder.AddMarkupContent(5, "<i class=\"fas fa-caret-right\"></i>");
        }
        else
        {
            builder.AddMarkupContent(6, "<span>Add an application into your basket first.</span>");
        }
        builder.CloseElement();
    }
    
    private async Task OnClickNext()
    {
        if (!AnyApplicationsInBasket || _saving)
            return;
        
        _saving = true;
        
        if (Widget.IsUsingNextStepOldSite)
        {
            string basketId = await DisplayCarService.CreateCheckout(Guid.Empty);
            // A null or empty id is treated as failure, and _saving is reset so the user can try
            // again.
            if (string.IsNullOrEmpty(basketId))
            {
                _saving = false;
                ToastService.ShowToast("Unfortunately there was an error while trying to continue onto the next step. Please refresh and try again", 
                                        level: ToastLevel.Error, 2);
                return;
            }
            
            // The next-step URL is Base64 encoded so it fits in one path segment, e.g. "/next"
            // becomes "L25leHQ=", escaped because standard Base64 can contain '/' and '+'.
            var base64String = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(Widget.NextStepUrl)));
            
            string url = $"https://connect.portal.example/Basket/DisplayVehicle/{basketId}/{base64String}";
            NavManager.NavigateTo(url, forceLoad: false);
        }
        else
        {
            if (string.IsNullOrEmpty(Widget.NextStepUrl))
            {
                _saving = false;
                ToastService.ShowToast("Internal error, no next step url. Please refresh and try again", 
                                        level: ToastLevel.Error, 2);
                return;
            }
            NavManager.NavigateTo(Widget.NextStepUrl, forceLoad: false);
        }
        
        // Reached only on the two success paths, after navigation has been requested; the error
        // paths reset the flag and return earlier.
        _saving = false;
    }
}
