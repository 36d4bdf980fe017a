/*
 * Renders one garage vehicle as a card with its registration, make, model and picture, optional
 * edit and delete buttons, a grid of package-day buttons and a list of its applications that are
 * past the in-progress stage. Clicking a day toggles an in-progress entry in
 * DisplayCar.AssignedEventProducts, sometimes after asking Questions through the captured
 * _QuestionDialog, and then raises OnPackageSelected for the parent. Adding an approved
 * application to the basket first checks for a special offer. When there is one, _specialOffer and
 * _currentApplication hold it, and the modal it brings up finishes the basket add through either
 * of its buttons. Editing toggles a _VehicleEdit child, and deleting asks for confirmation through
 * a modal before calling the service and raising OnRefresh.
 */
using DORRIMEX.Blazor.Shared.UI.Components;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Module.DisplayVehicle.Components;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components
{
    /// <summary>
    /// The markup is written by hand in BuildRenderTree. Each numeric sequence argument identifies
    /// one source position for Blazor's diffing, so these must stay fixed literals and be unique
    /// per position when markup is added or moved.
    /// </summary>
    public class _Vehicle : ComponentBase
    {
        [Parameter]
        public EventApply Widget { get; set; }
        [Parameter]
        public GroupDTO Group { get; set; }
        [Parameter]
        public List<QuestionDTO> Questions { get; set; }
        [Parameter]
        public DisplayVehicleDTO DisplayCar { get; set; }
        [Parameter]
        public EventCallback OnRefresh { get; set; }
        [Parameter]
        public EventCallback OnPackageSelected { get; set; }
        /// <summary>
        /// When true, the package-day grid is hidden and approved applications get an Add to basket
        /// button. When false, the grid is shown and approved applications link to their apply page
        /// instead.
        /// </summary>
        [Parameter]
        public bool AllowAddToBasket { get; set; }
        [Parameter]
        public bool ShowEventName { get; set; }
        /// <summary>
        /// Defaults to true, so the edit and delete buttons appear unless the parent turns them
        /// off.
        /// </summary>
        [Parameter]
        public bool AllowEditVehicle { get; set; } = true;
        [Parameter]
        public bool ShowApplications { get; set; } = true;
        [Parameter]
        public EventCallback OnChangeToApplications { get; set; }
        [Inject]
        IStringLocalizer<_Vehicle> L { get; set; }
        [Inject]
        IModalService ModalService { get; set; }
        [Inject]
        IDisplayCarService DisplayCarService { get; set; }
        [Inject]
        IToastService ToastService { get; set; }
        [Inject]
        IWebBasketService BasketService { get; set; }
        /// <summary>
        /// The Edit Vehicle button sets this and the editor's OnClosed callback clears it; while it
        /// is true, the _VehicleEdit component is rendered.
        /// </summary>
        private bool editing { get; set; }
        /// <summary>
        /// Holds the result of the last special-offer check. A non-null AdmissionTicket on it makes
        /// the special-offer modal render, and setting it back to null removes the modal on the
        /// next render.
        /// </summary>
        private SpecialOfferDTO _specialOffer { get; set; }
        /// <summary>
        /// Built in OnAddToBasket and kept until the special-offer modal submits it, so both modal
        /// buttons send the same vehicle and package.
        /// </summary>
        private VehicleApplicationDTO _currentApplication { get; set; }
        /// <summary>
        /// Blocks a second basket add from the modal buttons while one is in flight, and adds the
        /// disabled class to both buttons meanwhile.
        /// </summary>
        private bool _adding { get; set; }
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is only set after the first
        /// render.
        /// </summary>
        _QuestionDialog _questionDialog { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Computed once so the edit and delete buttons share it; when there is no vehicle,
            // each button gets the disabled class.
            var buttonDisabled = DisplayCar == null ? "disabled" : string.Empty;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-x vehicle");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "cell small-12 medium-auto");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "title");
            builder.AddMarkupContent(6, " Registration - ");
            builder.OpenElement(7, "b");
            // A null vehicle renders empty text here instead of throwing, so the card layout still
            // renders.
            builder.AddContent(8, DisplayCar?.Registration ?? string.Empty);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, " ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "details");
            builder.OpenElement(12, "p");
            builder.AddMarkupContent(13, "<b>Make - </b>");
            builder.AddContent(14, DisplayCar?.Make ?? string.Empty);
            builder.CloseElement();
            builder.AddMarkupContent(15, " ");
            builder.OpenElement(16, "p");
            builder.AddMarkupContent(17, "<b>Model - </b>");
            builder.AddContent(18, DisplayCar?.Model ?? string.Empty);
            builder.CloseElement();
            if (AllowEditVehicle)
            {
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "grid-x grid-margin-x");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "cell small-12");
                builder.OpenElement(23, "a");
                builder.AddAttribute(24, "class", "button expanded " + buttonDisabled);
                builder.AddAttribute(25, "disabled", DisplayCar == null);
                // OnClickDelete asks for confirmation before anything is removed.
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickDelete));
                builder.AddMarkupContent(27, "<i class=\"fas fa-times\"></i> ");
                builder.AddMarkupContent(28, "<span>Delete Vehicle</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(29, " ");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "cell small-12");
                builder.OpenElement(32, "a");
                builder.AddAttribute(33, "class", "button expanded " + buttonDisabled);
                builder.AddAttribute(34, "disabled", DisplayCar == null);
                // This only flips editing. The re-render that follows the event callback shows the
                // _VehicleEdit dialog at the bottom of the tree.
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { editing = true; }));
                builder.AddMarkupContent(36, "<i class=\"fas fa-pencil\"></i> ");
                builder.AddMarkupContent(37, "<span>Edit Vehicle</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(38, " ");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "cell shrink show-for-medium");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "image-container");
            // Uses the vehicle's own thumbnail when it has one, otherwise a fixed placeholder
            // image. The null-conditional operators keep the placeholder branch working when
            // DisplayCar itself is null.
            if (!string.IsNullOrEmpty(DisplayCar?.ThumbnailUrl))
            {
                builder.OpenElement(43, "img");
                builder.AddAttribute(44, "src", DisplayCar.ThumbnailUrl);
                builder.AddAttribute(45, "title", DisplayCar.Registration);
                builder.AddAttribute(46, "alt", "Picture of " + DisplayCar.Registration);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(47, "img");
                builder.AddAttribute(48, "src", "https://images.vehicle-media.example/images/dmv-vehicle-placeholder.jpg");
                builder.AddAttribute(49, "title", DisplayCar?.Registration);
                builder.AddAttribute(50, "alt", "Picture of " + DisplayCar?.Registration);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Only the first base product's variants are offered as package days, and the grid
            // appears only when the parent is not in basket mode.
            var variants = Widget?.BaseProducts?.FirstOrDefault()?.Variants;
            if (variants != null && !AllowAddToBasket)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "cell small-12 package-selections");
                builder.AddMarkupContent(53, "<p> Please select the day(s) you would like to attend in this vehicle</p> ");
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "grid-x grid-padding-x small-up-3");
                // Sorted by Order so the buttons appear in a stable sequence; data-order exposes
                // the same value in the markup.
                var orderedVariants = Widget.BaseProducts.FirstOrDefault()?.Variants.OrderBy(a => a.Order).ToList();
                foreach (var product in orderedVariants)
                {
                    // The spaces left for a variant is the smallest Allocation minus Approved
                    // across the group's days that include it. For example, days with 10−7=3 and
                    // 5−5=0 give 0. If Group or Days is null, remaining is null, so the comparison
                    // below is false and no count is shown.
                    var remaining = Group?.Days?.Where(a => a.EventProducts.Contains(product.ItemId)).Min(a => a.Allocation - a.Approved);

                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "cell");
                    builder.AddAttribute(58, "data-order", product.Order);
                    builder.OpenElement(59, "a");
                    // A variant with no spaces left is always disabled. Otherwise ProductCssStatus
                    // highlights a variant that has an in-progress entry and disables one that has
                    // an entry in any other status.
                    builder.AddAttribute(60, "class", "button expanded " + (remaining <= 0 ? "disabled" : ProductCssStatus(product)));
                    // The lambda captures the loop's product, so each button toggles its own
                    // variant.
                    builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnClickSelected(product)));
                    builder.OpenElement(62, "span");
                    builder.AddAttribute(63, "class", "name");
                    builder.AddContent(64, product.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(65, " ");
                    builder.OpenElement(66, "span");
                    builder.AddAttribute(67, "class", "spaces");
                    builder.AddContent(68, remaining);
                    builder.AddContent(69, " spaces remaining");
                    builder.CloseElement();
                    builder.AddMarkupContent(70, " ");
                    builder.OpenComponent<_VariantPrice>(71);
                    builder.AddComponentParameter(72, "Variant", product);
                    // DiscountPercent is passed only when there is a group; otherwise
                    // _VariantPrice keeps its own default.
                    if (Group != null)
                    {
                        builder.AddComponentParameter(73, "DiscountPercent", Group.DiscountPercent);
                    }
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Comparing with true turns a null vehicle into false, so the whole section is
            // skipped. Only entries past in-progress are listed here, while in-progress ones show
            // as highlighted day buttons above.
            if (ShowApplications && DisplayCar?.AssignedEventProducts.Any(ep => ep.Status != eEntryStatus.InProgress) == true)
            {
                builder.AddMarkupContent(74, "<div class=\"cell small-12 header\"><span>Current Applications</span></div>");
                foreach (var eventProduct in DisplayCar.AssignedEventProducts.Where(ep => ep.Status != eEntryStatus.InProgress))
                {
                    builder.OpenElement(75, "div");
                    // The status name is added as a class, so Approved gives "cell small-12
                    // application Approved" and styling can vary by status.
                    builder.AddAttribute(76, "class", "cell small-12 application " + Enum.GetName(typeof(eEntryStatus), eventProduct.Status));
                    builder.OpenElement(77, "div");
                    builder.AddAttribute(78, "class", "grid-x");
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "cell auto");
                    builder.OpenElement(81, "span");
                    builder.AddAttribute(82, "class", "product-name");
                    if (ShowEventName)
                    {
                        builder.OpenElement(83, "span");
                        builder.AddAttribute(84, "class", "event-name");
                        builder.AddContent(85, eventProduct.EventName);
                        builder.AddContent(86, " - ");
                        builder.CloseElement();
                    }
                    builder.OpenElement(87, "span");
                    builder.AddAttribute(88, "class", "event-name");
                    builder.AddContent(89, eventProduct.GroupName);
                    builder.AddContent(90, " - ");
                    builder.CloseElement();
                    builder.AddMarkupContent(91, " ");
                    builder.OpenElement(92, "span");
                    builder.AddContent(93, eventProduct.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(94, " ");
                    builder.OpenElement(95, "span");
                    builder.AddAttribute(96, "class", "status-detail");
                    // Any status without a case here renders an empty status span.
                    switch (eventProduct.Status)
                    {
                        case eEntryStatus.Unsuccessful:
                            builder.AddMarkupContent(97, "<b>Unsuccessful</b>");
                            break;
                        case eEntryStatus.Approved:
                            builder.AddMarkupContent(98, "<b>Approved</b>");
                            break;
                        case eEntryStatus.InBasket:
                            builder.AddMarkupContent(99, "<b>In Basket</b>");
                            break;
                        case eEntryStatus.Complete:
                            builder.AddMarkupContent(100, "<b>Complete</b>");
                            break;
                        case eEntryStatus.AwaitingApproval:
                            builder.AddMarkupContent(101, "<b>Awaiting Approval</b>");
                            break;
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(102, " ");
                    builder.OpenElement(103, "div");
                    builder.AddAttribute(104, "class", "cell shrink v-align-text");
                    // In basket mode an approved entry gets an add button that shows "Adding..."
                    // while its Adding flag is set. Otherwise it gets a link that opens the
                    // entry's apply page on its applications tab.
                    if (eventProduct.Status == eEntryStatus.Approved)
                    {
                        if (AllowAddToBasket)
                        {
                            builder.OpenElement(105, "a");
                            builder.AddAttribute(106, "class", "button " + (eventProduct.Adding ? "disabled" : string.Empty));
                            // OnAddToBasket itself ignores repeat clicks while Adding is set.
                            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAddToBasket(eventProduct)));
                            if (eventProduct.Adding)
                            {
                                builder.AddMarkupContent(108, "<span>Adding...</span>");
                            }
                            else
                            {
                                builder.AddMarkupContent(109, "<span>Add to basket</span>");
                            }
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(110, "a");
                            builder.AddAttribute(111, "class", "button");
                            builder.AddAttribute(112, "href", eventProduct.ApplyPageUrl + "?tab=applications");
                            builder.AddMarkupContent(113, "<span>View</span>");
                            builder.CloseElement();
                        }
                    }
                    else if (eventProduct.Status == eEntryStatus.InProgress)
                    {
                        builder.OpenElement(114, "a");
                        builder.AddAttribute(115, "class", "button " + (eventProduct.Adding ? "disabled" : string.Empty));
                        builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCancelEntry(eventProduct)));
                        builder.AddMarkupContent(117, "<span>Cancel</span>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // OnUpdated is forwarded straight to the parent's OnRefresh, and OnClosed just clears
            // editing.
            if (editing)
            {
                builder.OpenComponent<_VehicleEdit>(118);
                builder.AddComponentParameter(119, "DisplayCar", DisplayCar);
                builder.AddComponentParameter(120, "OnClosed", EventCallback.Factory.Create(this, () => { editing = false; }));
                builder.AddComponentParameter(121, "OnUpdated", EventCallback.Factory.Create(this, OnRefresh));
                builder.CloseComponent();
            }

            // Rendered every time, even with no questions, so _questionDialog is set before any
            // day button can call AskQuestions.
            builder.OpenComponent<_QuestionDialog>(122);
            builder.AddComponentParameter(123, "Questions", Questions);
            builder.AddComponentReferenceCapture(124, value => _questionDialog = (_QuestionDialog)value);
            builder.CloseComponent();

            // Shown whenever a special offer with a ticket is pending. Cancelling routes to
            // OnCloseSpecialOffer, which still adds the package without the offer.
            if (_specialOffer?.AdmissionTicket != null)
            {
                builder.OpenComponent<_Modal>(125);
                builder.AddComponentParameter(126, "Title", "Special Offer..");
                builder.AddComponentParameter(127, "Shown", true);
                builder.AddComponentParameter(128, "OnCancel", EventCallback.Factory.Create(this, OnCloseSpecialOffer));
                builder.AddAttribute(129, "ChildContent", new RenderFragment(BuildSpecialOfferContent));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Runs only while the modal is shown, so _specialOffer and its AdmissionTicket are
        /// non-null here. DiscountPercent is read through .Value, so it needs a value. N0 prints a
        /// whole number, for example 25 prints as "25".
        /// </summary>
        private void BuildSpecialOfferContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(130, "h3");
            builder.AddContent(131, _specialOffer.DiscountPercent.Value.ToString("N0"));
            builder.AddContent(132, "% off an additional passenger ticket");
            builder.CloseElement();
            builder.AddMarkupContent(133, " ");
            builder.OpenElement(134, "p");
            builder.AddContent(135, _specialOffer.AdmissionTicket.Name);
            builder.AddContent(136, " - ");
            builder.OpenComponent<_VariantPrice>(137);
            builder.AddComponentParameter(138, "Variant", _specialOffer.AdmissionTicket);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(139, " ");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "class", "grid-x grid-margin-x");
            builder.AddMarkupContent(142, "<div class=\"cell auto\"></div> ");
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "cell shrink");
            builder.OpenElement(145, "a");
            builder.AddAttribute(146, "class", "button secondary " + (_adding ? "disabled" : string.Empty));
            builder.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseSpecialOffer));
            builder.AddMarkupContent(148, "<i class=\"fas fa-thumbs-down\"></i> ");
            builder.AddMarkupContent(149, "<span>No Thanks</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(150, " ");
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "cell shrink");
            builder.OpenElement(153, "a");
            builder.AddAttribute(154, "class", "button " + (_adding ? "disabled" : string.Empty));
            builder.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickAddSpeicalOffer));
            builder.AddMarkupContent(156, "<i class=\"fas fa-thumbs-up\"></i> ");
            builder.AddMarkupContent(157, "<span>Yes add to basket</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Reads the vehicle's entries, so DisplayCar must not be null. No matching entry adds no
        /// class, an in-progress entry gives "in-progress", and any other status gives "disabled".
        /// </summary>
        private string ProductCssStatus(ProductVariantDTO product)
        {
            var entry = DisplayCar.AssignedEventProducts.FirstOrDefault(ep => ep.ItemId == product.ItemId);
            if (entry == null)
            {
                return string.Empty;
            }

            if (entry.Status == eEntryStatus.InProgress)
            {
                return "in-progress";
            }

            return "disabled";
        }

        /// <summary>
        /// Toggles a variant for this vehicle. A new variant becomes an in-progress entry, an
        /// in-progress one is removed, and an entry in any other status is left alone. Every path
        /// that gets past the early returns raises OnPackageSelected, including the image-warning
        /// path.
        /// </summary>
        public async Task OnClickSelected(ProductVariantDTO product)
        {
            // Repeats the render-time spaces calculation because a disabled class on an anchor
            // does not stop its click. Unlike the render version, this one needs Group and Days to
            // be set.
            var remaining = Group.Days.Where(a => a.EventProducts.Contains(product.ItemId)).Min(a => a.Allocation - a.Approved);
            if (remaining <= 0)
            {
                return;
            }

            var entry = DisplayCar.AssignedEventProducts.FirstOrDefault(ep => ep.ItemId == product.ItemId);
            if (entry == null)
            {
                // When the widget requires an image and the vehicle has none, a warning is shown
                // and nothing is added.
                if (Widget.RequiresImage && string.IsNullOrEmpty(DisplayCar.ImageUrl))
                {
                    ToastService.ShowToast("This event requires all entries to have an image uploaded for your vehicle. Please edit your vehicle and upload one before proceeding.", ToastLevel.Warning, 10);
                }
                else
                {
                    List<AnswerDTO> answers = null;
                    // Questions are asked only when there are some. A null result from the dialog
                    // counts as cancelled: the list stays unchanged and OnPackageSelected is not
                    // raised.
                    if (Questions?.Count > 0)
                    {
                        answers = await _questionDialog.AskQuestions();
                        if (answers == null)
                        {
                            return;
                        }
                    }

                    // The entry is added only to the in-memory vehicle, copying the variant's
                    // details and the answers; nothing here persists it.
                    DisplayCar.AssignedEventProducts.Add(new()
                    {
                        ItemId = product.ItemId,
                        Name = product.Name,
                        AdditionalInfo = product.AdditionalInfo,
                        UnitPriceIncVat = product.UnitPriceIncVat,
                        Status = eEntryStatus.InProgress,
                        Answers = answers
                    });

                    ToastService.ShowToast("Package added to your application list.", ToastLevel.Information);
                }
            }
            else if (entry.Status == eEntryStatus.InProgress)
            {
                DisplayCar.AssignedEventProducts.Remove(entry);
            }

            await OnPackageSelected.InvokeAsync();
        }

        /// <summary>
        /// Adds an approved entry to the basket. The Adding flag is set on the entry itself, so the
        /// button shows "Adding..." and repeat calls return early until the flag is cleared.
        /// </summary>
        public async Task OnAddToBasket(EventProductDTO eventProduct)
        {
            if (eventProduct.Adding == true)
            {
                return;
            }

            eventProduct.Adding = true;
            // Built with just this one entry and kept in a field, because the special-offer
            // buttons may submit it later.
            _currentApplication = new VehicleApplicationDTO()
            {
                VehicleId = DisplayCar.Id.Value,
                VehicleRegistration = DisplayCar.Registration,
                AssignedEventProducts = new()
                {
                    eventProduct
                }
            };

            // A result with no AdmissionTicket means there is no offer, and the package goes
            // straight to the basket. With a ticket, storing the result makes the modal render and
            // the add waits for the user's choice. In that case this method refreshes and clears
            // Adding without adding anything itself.
            _specialOffer = await DisplayCarService.CheckForSpecialOffers(Widget.EventId, eventProduct.ItemId, DisplayCar.Id.Value);
            if (_specialOffer.AdmissionTicket == null)
            {
                var result = await BasketService.AddPackage(Widget.EventId, _currentApplication);
                // On failure Adding is reset so the user can retry, and the parent is not
                // refreshed.
                if (!result)
                {
                    ToastService.ShowToast("Could not add to basket. Please try again later", ToastLevel.Error, 2);
                    eventProduct.Adding = false;
                    return;
                }

                ToastService.ShowToast("Package added to your basket.", ToastLevel.Information);
            }

            await OnRefresh.InvokeAsync();
            eventProduct.Adding = false;
        }

        /// <summary>
        /// Attaches the offered ticket to the stored application and adds both in one call. On
        /// success the fields are cleared, which removes the modal on the next render. On failure
        /// they stay set, so the user can retry or decline.
        /// </summary>
        private async Task OnClickAddSpeicalOffer()
        {
            if (_adding)
                return;

            _adding = true;

            _currentApplication.AdmissionSpecialOffer = _specialOffer.AdmissionTicket;
            var result = await BasketService.AddPackage(Widget.EventId, _currentApplication);
            if (!result)
            {
                _adding = false;
                ToastService.ShowToast("Could not add to basket. Please try again later", ToastLevel.Error, 2);
                return;
            }

            ToastService.ShowToast("Package added to your basket.", ToastLevel.Information);
            _adding = false;
            _specialOffer = null;
            _currentApplication = null;
        }

        /// <summary>
        /// Declining the offer still adds the stored application, just without the ticket. The
        /// modal's own cancel action routes here too, so closing the modal also adds the package.
        /// </summary>
        private async Task OnCloseSpecialOffer()
        {
            if (_adding)
                return;

            _adding = true;
            var result = await BasketService.AddPackage(Widget.EventId, _currentApplication);
            if (!result)
            {
                _adding = false;
                ToastService.ShowToast("Could not add to basket. Please try again later", ToastLevel.Error, 2);
                return;
            }

            ToastService.ShowToast("Package added to your basket.", ToastLevel.Information);
            _adding = false;
            _specialOffer = null;
            _currentApplication = null;
        }

        public void OnClickCancelEntry(EventProductDTO eventProduct)
        {
        }

        /// <summary>
        /// Builds a readable name from whichever of make, model and registration are present. For
        /// example, make Ford, model Focus and registration AB12 give "Ford Focus AB12".
        /// </summary>
        private async Task OnClickDelete()
        {
            var description = !string.IsNullOrWhiteSpace(DisplayCar.Make) ? DisplayCar.Make : string.Empty;
            if (!string.IsNullOrWhiteSpace(DisplayCar.Model))
                description = description + " " + DisplayCar.Model;

            if (!string.IsNullOrWhiteSpace(DisplayCar.Registration))
                description = description + " " + DisplayCar.Registration;

            // A false result from the confirmation dialog leaves the vehicle untouched.
            var modalResult = await ModalService.Show("Delete Vehicle", $"This will remove {description} from your garage. Are you sure?", "Remove", "Cancel");
            if (!modalResult)
            {
                return;
            }

            // On failure an error dialog is shown and the parent is not refreshed. On success
            // OnRefresh lets the parent react to the removal.
            var result = await DisplayCarService.DeleteVehicle(DisplayCar, 0);
            if (!result)
            {
                await ModalService.ShowError("Delete Vehicle", $"{description} could not be removed from your garage");
                return;
            }

            await OnRefresh.InvokeAsync();
        }
    }
}
