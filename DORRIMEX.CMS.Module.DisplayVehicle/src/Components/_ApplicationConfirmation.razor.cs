/*
 * Shows the confirmation page for a submitted application: a title built from the event name, a
 * message and button label chosen by whether approval is required, and one entry per product on
 * each applied vehicle with its price. The parent supplies the application, event name and group,
 * and gets control back through OnReturnToGarage when a button is clicked. After the first render,
 * a JavaScript call scrolls the summary into view. A separate handler sends the application back
 * through the display car service and confirms with a toast.
 */
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _ApplicationConfirmation : ComponentBase
{
    [Inject] private IJSRuntime JsRunTime { get; set; }
    [Inject] private IDisplayCarService DisplayCarService { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    
    /// <summary>
    /// Read on every render for its RequiresApproval flag and its vehicle applications, so a parent
    /// that swaps it causes both the message and the list to change.
    /// </summary>
    [Parameter] public ApplicationDTO AppliedApplication { get; set; }
    /// <summary>
    /// Used twice, in the title and in the pending message; a null name leaves the title as just "
    /// Application".
    /// </summary>
    [Parameter] public string EventName { get; set; }
    /// <summary>
    /// Only its DiscountPercent is read, and that value is passed straight to each price component.
    /// </summary>
    [Parameter] public GroupDTO Group { get; set; }
    
    /// <summary>
    /// Raised by both footer buttons through ReturnToGarage.
    /// </summary>
    [Parameter] public EventCallback OnReturnToGarage { get; set; }

    /// <summary>
    /// Sequence numbers are fixed constants so Blazor's diff can match elements across renders;
    /// each branch of an if uses its own numbers, and the loop body reuses 35 to 53 on every pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-x");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cell small-12 medium-10 medium-offset-1");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container-v1");
        builder.AddAttribute(6, "id", "application-summary");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "grid-x");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "cell small-12 title");
        builder.AddMarkupContent(11, "<i class=\"fas fa-clipboard-list-check\"></i> ");
        builder.OpenElement(12, "span");
        // Added as content rather than markup, so the event name is HTML encoded.
        builder.AddContent(13, EventName);
        builder.AddContent(14, " Application");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "cell small-12 body");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "success-message");
        // Approval-required applications get a pending message; others are told they are approved
        // and can move to the basket and checkout.
        if (AppliedApplication.RequiresApproval)
        {
            builder.AddContent(19, " Your application has been submitted for ");
            builder.AddContent(20, EventName);
            builder.AddContent(21, ". We will be in touch soon with the status of your application.");
        }
        else
        {
            builder.AddContent(22, " Your application has been approved. Please continue on and add your display vehicle package into your basket to then checkout.");
        }
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "grid-x");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "cell small-12 medium-5");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "application-details");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "basket entry-list");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "grid-x");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "cell small-12 body");

        // AppliedApplication and its VehicleApplications must be set before render; there is no
        // null check here.
        foreach (var vehicleApplication in AppliedApplication.VehicleApplications)
        {
            // The nested loops give one entry per product per vehicle, e.g. two vehicles with two
            // and one products give three entries, each repeating its own vehicle's registration.
            foreach (var product in vehicleApplication.AssignedEventProducts)
            {
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "item-header");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "grid-x");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "cell auto");
                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "class", "product-name");
                builder.AddContent(43, product.Name);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "product-details");
                builder.OpenElement(46, "p");
                builder.AddContent(47, "Vehicle - ");
                builder.AddContent(48, vehicleApplication.VehicleRegistration);
                builder.CloseElement();
                // Only null skips the paragraph; an empty string still renders an empty p element.
                if (product.AdditionalInfo != null)
                {
                    builder.OpenElement(49, "p");
                    // AdditionalInfo is emitted as raw HTML without encoding, so it must already
                    // be markup fit to display.
                    builder.AddContent(50, (MarkupString)product.AdditionalInfo);
                    builder.CloseElement();
                }
                builder.OpenComponent<_VariantPrice>(51);
                // The product object itself is passed as the variant, so the price component reads
                // its price data from the product.
                builder.AddComponentParameter(52, "Variant", product);
                // A null Group passes a null discount to the price component.
                builder.AddComponentParameter(53, "DiscountPercent", Group?.DiscountPercent);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        // These five closes end the entry body, inner grid, entry list, details wrapper and
        // medium-5 cell, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // Empty right-hand column keeps the details list at the five-of-twelve width on medium
        // screens.
        builder.AddMarkupContent(54, "<div class=\"cell small-12 medium-7\"></div>");
        builder.CloseElement();

        // These four closes end the body, the inner grid, the summary container and the centered
        // column, so the button cell below is a sibling of that column inside the outer grid.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "cell small-12 medium-6 medium-offset-3");
        // Both branches invoke the same return callback; only the button label differs.
        if (AppliedApplication.RequiresApproval)
        {
            builder.OpenElement(57, "a");
            builder.AddAttribute(58, "class", "button expanded secondary large");
            // Creating the callback with this component as receiver makes Blazor re-render this
            // component after the handler runs.
            builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReturnToGarage));
            builder.AddMarkupContent(60, "<span>Return to Your Vehicles</span>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(61, "a");
            builder.AddAttribute(62, "class", "button expanded secondary large");
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReturnToGarage));
            builder.AddMarkupContent(64, "<span>Continue to your applications</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }
    
    /// <summary>
    /// firstRender is true only on the first render, so later re-renders do not scroll the page
    /// again.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Runs once after the first render so the summary element with id
            // "application-summary" exists in the DOM before scrolling to it.
            await JsRunTime.InvokeVoidAsync("ScrollElementIntoView", "application-summary");
        }
    }

    /// <summary>
    /// The toast is shown only after UpdateApplication finishes; if that call throws, the exception
    /// propagates and no toast appears.
    /// </summary>
    private async Task OnClickAddToApplication()
    {
        await DisplayCarService.UpdateApplication(AppliedApplication);
        ToastService.ShowToast("Your application notes have been received.", ToastLevel.Info);
    }
    
    /// <summary>
    /// Public, so a parent holding a reference can trigger the same return as the buttons.
    /// </summary>
    public void ReturnToGarage()
    {
        // The returned task is not awaited, so exceptions from the parent's handler are not
        // observed here.
        OnReturnToGarage.InvokeAsync();
    }
}
