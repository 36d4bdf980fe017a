/*
 * Renders a form that asks for an event club's four-digit code and, on submit, looks up the
 * matching group through the display-car service. The number input binds two-way to a nullable int
 * field. The Submit link's handler skips empty input, and a checking flag blocks repeat clicks
 * while a lookup runs. A miss shows an error toast; a hit is handed to the parent through
 * GroupChanged.
 */
using System.Globalization;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Module.DisplayVehicle.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public class _ClubCodeEntry : ComponentBase
{
    [Parameter]
    public Guid EventId { get; set; }
    
    [Parameter]
    public GroupDTO Group { get; set; }

    [Parameter]
    public EventCallback<GroupDTO> GroupChanged { get; set; }
    [Inject]
    private NavigationManager NavManager { get; set; }
    [Inject]
    private IToastService ToastService { get; set; }

    [Inject]
    private IDisplayCarService DisplayCarService { get; set; }


    /// <summary>
    /// Stays null until the binder receives a value it can parse; while null, submitting does
    /// nothing.
    /// </summary>
    private int? _clubCode { get; set; }

    /// <summary>
    /// True only while a lookup is in flight; it greys the button and makes further clicks return
    /// early.
    /// </summary>
    private bool _checking {  get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can diff call sites between renders; the
    /// ten OpenElement calls are matched by ten CloseElement calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "grid-x");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "cell small-12 medium-8 medium-offset-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "container-v1");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "grid-x");
        builder.AddMarkupContent(10,
            "<div class=\"cell small-12 title\"><i class=\"fas fa-clipboard-list-check\"></i>\r\n" +
            "                        <span>Please enter your Club's Code</span></div>\r\n                    ");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "cell small-12 body");
        builder.AddMarkupContent(13,
            "<p>You must enter your Club's 4 digit code to apply to display your vehicle with them at this event</p>\r\n                        ");
        builder.AddMarkupContent(14,
            "<p>If you do not have this 4 digit code please contact your club organiser directly.</p>\r\n\r\n                        ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "grid-x");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "cell small-12 medium-6");
        builder.AddMarkupContent(19, "<label for=\"clubCode\">Code</label>\r\n                                ");

        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "id", "clubCode");
        builder.AddAttribute(22, "type", "number");
        builder.AddAttribute(23, "max", "9999");
        builder.AddAttribute(24, "value", BindConverter.FormatValue(_clubCode, CultureInfo.InvariantCulture));
        // The binder parses the change event's text with invariant culture into int?, so a cleared
        // field sets _clubCode back to null.
        builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(
            this,
            (int? value) => _clubCode = value,
            _clubCode,
            CultureInfo.InvariantCulture));
        // Marks value as the attribute that onchange updates, keeping the rendered input in step
        // with _clubCode.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n\r\n                        ");

        builder.OpenElement(27, "a");
        // A CSS class does not stop clicks on an anchor, so the _checking guard in the handler is
        // what prevents overlapping lookups.
        builder.AddAttribute(28, "class", "button " + (_checking ? "disabled" : ""));
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickSumbit));
        builder.AddContent(30, "Submit");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task OnClickSumbit()
    {
        // Returns silently without a toast when no code has been entered.
        if (_clubCode == null) return;
        if (_checking) return;
        _checking = true;

        // The cast is unchecked unless the project enables checked arithmetic, so an entry of -1
        // would reach the service as 4294967295.
        var group = await DisplayCarService.GetGroupFromCode(
        eventId: EventId,
        code: (uint)_clubCode);

        if (group == null)
        {
            ToastService.ShowToast(
            message: "Unfortunately we could not find your club with this code for this event. Please check and try again.",
            level: ToastLevel.Error);
        }
        else
        {
            // Passes the found group to the parent, which can store it through Group binding.
            await GroupChanged.InvokeAsync(group);
        }
        // Cleared after either outcome so another code can be tried after a miss.
        _checking = false;
    }
}
