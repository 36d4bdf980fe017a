/*
 * Renders the checkout journey's navigation buttons for the current step and passes requested step
 * numbers to the parent through OnChangeStep. OnParametersSet works out whether the page sells
 * admission products. That flag changes the step-one label and decides whether advancing from step
 * one asks for confirmation. Later steps show a back button and either a next button or, when the
 * basket still needs spots picked, a button that opens _PickYourSpot. The picker's visibility is a
 * private flag that its own close and continue callbacks reset.
 */
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Common.Widgets.Shop;
using static DORRIMEX.CMS.Common.Widgets.Shop.CheckoutJourney;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Linq;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.Shop.Components;

public class _JourneyStepButtons: ComponentBase {
    public _JourneyStepButtons() {
    }

    [Inject]
    private IStringLocalizer<_JourneyStepButtons> L { get; set; } = default!;

    [Inject]
    private IAllocatedAreaService AllocatedAreaService { get; set; } = default!;
    [Inject]
    private IModalService ModalService { get; set; } = default!;
    [Inject]
    private IToastService ToastService { get; set; } = default!;

    [Parameter]
    public BasketDTO? Basket { get; set; }
    [Parameter]
    public CatalogPage Page { get; set; } = default!;
    [Parameter]
    public Step Step { get; set; } = default!;
    [Parameter]
    public bool Loading { get; set; }
    [Parameter]
    public EventCallback<int> OnChangeStep { get; set; }
    [Parameter]
    public string? AdmissionTicketWarning { get; set; }

    /// <summary>
    /// Recomputed on every parameter set from the page's ProductListing widgets; false when the
    /// page, its widgets or the listings' products are null.
    /// </summary>
    bool _admissionProductsForSale;
    /// <summary>
    /// Set by the pick-spots button and cleared by the picker's OnClose and OnContinue callbacks;
    /// while true the picker renders after the button row.
    /// </summary>
    bool _showPickYourSpot;

    /// <summary>
    /// Sequence numbers are fixed per source position so Blazor's diff can match frames across
    /// renders; any new frame needs its own unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "journey-buttons");
        // With no basket yet only a disabled loading button is shown; with a basket but a null
        // Step the wrapper div stays empty.
        if (Basket == null) {
            builder.OpenElement(2, "a");
            builder.AddAttribute(3, "class", "button expanded disabled");
            builder.AddMarkupContent(4, "<i class=\"fas fa-sync\"></i>\r\n            ");
            builder.OpenElement(5, "span");
            builder.AddContent(6, (string)L["Loading..."]);
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (Step != null) {
            if (Step.Number == 1) {
                // The label is later cast to MarkupString, so the inner span and icon render as
                // HTML. On step 1 it reads "Skip to Step 2" unless the admission flag selects one
                // of the labels below.
                var label = $"{L["Skip to Step"]} <span>{Step.Number + 1}  <i class=\"fas fa-caret-right\"></i></span>";
                if (_admissionProductsForSale) {
                    var hasAdmission = Basket?.HasAnyAdmissionItems;
                    // Compared against false and true explicitly, so a null result keeps the
                    // default label.
                    if (hasAdmission == false) {
                        label = $"{L["I already have admission tickets"]} <span>{L["Skip to Step"]} {Step.Number + 1} <i class=\"fas fa-caret-right\"></i></span>";
                    }
                    else if (hasAdmission == true) {
                        label = $"{L["Continue to Step"]} <span>{Step.Number + 1}  <i class=\"fas fa-caret-right\"></i></span>";
                    }
                }
                builder.OpenElement(7, "a");
                // "disabled" is only added as a class and the onclick handler is attached
                // regardless; "success" marks a basket that already holds admission items.
                builder.AddAttribute(8, "class", "button expanded next-step " + (Loading ? "disabled" : "") + " " + ((Basket?.HasAnyAdmissionItems ?? false) ? "success" : ""));
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNextStep));
                builder.OpenElement(10, "span");
                builder.AddContent(11, (MarkupString)label);
                builder.CloseElement();
                builder.CloseElement();
            }
            else {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "grid-x grid-padding-x");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "cell small-6");
                builder.OpenElement(16, "a");
                builder.AddAttribute(17, "class", "button expanded prev-step " + (Loading ? "disabled" : ""));
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickPrevStep));
                builder.AddMarkupContent(19, "<i class=\"fas fa-caret-left\"></i>\r\n                            ");
                builder.OpenElement(20, "span");
                builder.OpenElement(21, "span");
                builder.AddAttribute(22, "class", "show-for-large");
                builder.AddContent(23, (string)L["Return"]);
                builder.CloseElement();
                builder.AddContent(24, " ");
                builder.AddContent(25, (string)L["to Step"]);
                builder.AddContent(26, Step.Number - 1);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(27, "\r\n                    ");

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "cell small-6");
                // When spots remain to be picked, this button opens the picker instead of
                // advancing; the step then changes through OnPickYourSpotContinue.
                if (Basket?.NeedsToPickSpots ?? false) {
                    builder.OpenElement(30, "a");
                    builder.AddAttribute(31, "class", "button expanded next-step " + (Loading ? "disabled" : "") + " success");
                    builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _showPickYourSpot = true; }));
                    builder.OpenElement(33, "span");
                    builder.AddContent(34, "Pick your ");
                    builder.OpenElement(35, "span");
                    builder.AddContent(36, Basket?.NeedsToPickSpotName);
                    builder.AddMarkupContent(37, "(s) <i class=\"fas fa-caret-right\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else {
                    builder.OpenElement(38, "a");
                    builder.AddAttribute(39, "class", "button expanded next-step " + (Loading ? "disabled" : ""));
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickNextStep));
                    builder.OpenElement(41, "span");
                    builder.OpenElement(42, "span");
                    builder.AddAttribute(43, "class", "show-for-large");
                    builder.AddContent(44, (string)L["Skip"]);
                    builder.CloseElement();
                    builder.AddContent(45, " ");
                    builder.AddContent(46, (string)L["to Step"]);
                    builder.AddContent(47, Step.Number + 1);
                    builder.CloseElement();
                    builder.AddMarkupContent(48, "\r\n                                <i class=\"fas fa-caret-right\"></i>");
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
        }
        builder.CloseElement();

        // Rendered as a sibling after the buttons' wrapper div, not inside it, and only while the
        // flag is set.
        if (_showPickYourSpot) {
            builder.OpenComponent<_PickYourSpot>(49);
            builder.AddComponentParameter(50, "OnClose", EventCallback.Factory.Create(this, () => { _showPickYourSpot = false; }));
            builder.AddComponentParameter(51, "OnContinue", EventCallback.Factory.Create(this, OnPickYourSpotContinue));
            builder.CloseComponent();
        }
    }

    protected override void OnParametersSet() {
        _admissionProductsForSale = Page?.Widgets?.OfType<ProductListing>().Any(a => a.BaseProducts?.Any(b => b.IsAdmission) == true) ?? false;
        
    }


    /// <summary>
    /// The modal appears only when admission products are on sale, the basket reports no admission
    /// items, and the current step is 1. A null basket skips the modal. Otherwise the parent is
    /// asked for Step.Number + 1, so step 1 requests 2.
    /// </summary>
    async Task OnClickNextStep() {
        if (_admissionProductsForSale) {
            if (Basket?.HasAnyAdmissionItems == false) {
                if (Step?.Number == 1) {
                    var msg = AdmissionTicketWarning;
                    // An empty or null AdmissionTicketWarning parameter falls back to the
                    // localized default text.
                    if (string.IsNullOrEmpty(msg)) msg = L["Admission Ticket Warning"];
                    // A true result from the modal returns early and leaves the step unchanged;
                    // false falls through to the step change.
                    if (await ModalService.Show(L["You have not selected any Admission Tickets"], msg, L["I'll add some"], L["I have/do not require admission tickets"])) {
                        return;
                    }
                }
            }
        }
        await OnChangeStep.InvokeAsync(Step.Number + 1);

    }
    /// <summary>
    /// Asks the parent for the previous number, so step 3 requests 2.
    /// </summary>
    void OnClickPrevStep() {
        OnChangeStep.InvokeAsync(Step.Number - 1);
    }

    /// <summary>
    /// Hides the picker before requesting the next step, so the re-render that follows this
    /// callback no longer shows it.
    /// </summary>
    async Task OnPickYourSpotContinue() {
        _showPickYourSpot = false;
        await OnChangeStep.InvokeAsync(Step.Number + 1);
    }
}
