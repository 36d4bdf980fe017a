/*
 * Renders the group-selection and vehicle-application screen for a display event as a hand-built
 * Blazor render tree. What it shows depends on component state: with no group chosen it lists the
 * approved clubs or asks the user to recheck the link; with a group set it shows the garage of
 * vehicles beside an entry list; after a successful application it shows only a confirmation. The
 * chosen group is not stored here but raised to the parent through OnChangeGroup as a Guid. Child
 * callbacks lead into OnRefreshVehicleList or OnRefresh, which ask the display-car service to
 * reload vehicles and tell the shared top bar to redraw. The top bar's basket icon is replaced on
 * initialization and restored on disposal.
 */
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components
{
    public class _GroupSelect : ComponentBase, IDisposable
    {
        [Parameter]
        public EventApply Widget { get; set; }

        /// <summary>
        /// Holds the vehicle being created while the edit dialog is open; while it is non-null the
        /// render tree appends _VehicleEdit after the grid, and the dialog's OnClosed sets it back
        /// to null.
        /// </summary>
        DisplayVehicleDTO newVehicle;
        [Parameter]
        public List<DisplayVehicleDTO> Vehicles { get; set; }
        [Parameter]
        public GroupDTO? Group { get; set; }
        [Parameter]
        public EventCallback<Guid> OnChangeGroup { get; set; }
        [Parameter]
        public List<ClubDTO>? Clubs { get; set; }
        /// <summary>
        /// Set by OnAppliedSuccess; while it is non-null the group header and vehicle list are
        /// hidden and only the confirmation is shown.
        /// </summary>
        ApplicationDTO _appliedApplication = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers passed to the builder are fixed literals so Blazor's diff can match
            // frames between renders; each call site keeps its own number, even inside loops.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "grid-container");
            if (_loading)
            {
                builder.OpenComponent<_Loading>(2);
                builder.CloseComponent();
            }
            else if (Vehicles == null)
            {
                builder.AddMarkupContent(3, "<p class=\"error\">Unfortunately there was an error when trying to load your vehicles. Please refresh and try again.</p>");
            }
            else
            {
                if (_appliedApplication == null)
                {
                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "class", "display-car-group-info");
                    // The banner appears only when a group is set, it has a club, and that club's
                    // BannerUrl is non-empty; the null-conditional chain lets a null Group or Club
                    // skip it.
                    if (!string.IsNullOrEmpty(Group?.Club?.BannerUrl))
                    {
                        builder.OpenElement(6, "img");
                        builder.AddAttribute(7, "src", Group.Club.BannerUrl);
                        builder.AddAttribute(8, "style", "max-height: 150px; max-width: 100%");
                        builder.CloseElement();
                    }

                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "grid-x grid-margin-x");
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "cell small-12 medium-auto");
                    // There are three cases: clubs exist and no group is chosen, so the user picks
                    // one; there is no group and no clubs, so the link is treated as finding
                    // nothing; otherwise a group is set and is named.
                    if (Clubs?.Count > 0 && Group == null)
                    {
                        builder.AddMarkupContent(13, "<h2>What group would you like to display with?</h2> ");
                        builder.OpenElement(14, "div");
                        builder.AddAttribute(15, "class", "grid-x grid-margin-x");

                        builder.OpenElement(16, "div");
                        builder.AddAttribute(17, "class", "cell small-12");
                        builder.OpenElement(18, "a");
                        builder.AddAttribute(19, "class", "button expanded");
                        // The first button stands for applying alone: OnClickGroup(null) sends
                        // Guid.Empty to the parent.
                        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickGroup(null)));
                        builder.AddMarkupContent(21, "<span>Inviduals</span>");
                        builder.CloseElement();
                        builder.CloseElement();

                        // Only approved entries that have a GroupId are offered, which lets
                        // OnClickGroup read GroupId!.Value without a null check.
                        foreach (var club in Clubs.Where(c => c.GroupEntry.Status == eEntryStatus.Approved && c.GroupEntry.GroupId.HasValue))
                        {
                            builder.OpenElement(22, "div");
                            builder.AddAttribute(23, "class", "cell small-12");
                            builder.OpenElement(24, "a");
                            builder.AddAttribute(25, "class", "button expanded");
                            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickGroup(club)));
                            builder.OpenElement(27, "span");
                            builder.AddContent(28, club.Name);
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                    else if (Group == null)
                    {
                        builder.AddMarkupContent(29, "<h2>Please recheck your link and try again. No group found.</h2>");
                    }
                    else
                    {
                        builder.OpenElement(30, "h2");
                        builder.AddContent(31, "You are applying to display ");
                        // Example: a group named Classics that has a club reads "You are applying
                        // to display with Classics"; a group without a club reads "You are
                        // applying to display as an individual".
                        builder.AddContent(32, Group.Club == null ? "as an individual" : "with " + Group.Name);
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    // The Change Group button needs both a chosen group and at least one club to
                    // pick from instead.
                    if (Clubs?.Count > 0 && Group != null)
                    {
                        builder.OpenElement(33, "div");
                        builder.AddAttribute(34, "class", "cell small-12 medium-shrink");
                        builder.OpenElement(35, "a");
                        builder.AddAttribute(36, "class", "button secondary");
                        // Clearing Group changes only this component's property; on the next
                        // render the club-list branch above shows again, because Clubs is
                        // non-empty.
                        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Group = null; }));
                        builder.AddMarkupContent(38, "<i class=\"fas fa-swap\"></i> ");
                        builder.AddMarkupContent(39, "<span>Change Group</span>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }

                if (_appliedApplication != null)
                {
                    builder.OpenComponent<_ApplicationConfirmation>(40);
                    builder.AddComponentParameter(41, "AppliedApplication", _appliedApplication);
                    // Returning to the garage clears the applied application, so the header and
                    // vehicle list render again.
                    builder.AddComponentParameter(42, "OnReturnToGarage", EventCallback.Factory.Create(this, () => { _appliedApplication = null; }));
                    // Joins the two event name parts with a space, so "Spring" and "Show" give
                    // "Spring Show".
                    builder.AddComponentParameter(43, "EventName", Widget.EventNamePart1 + " " + Widget.EventNamePart2);
                    builder.CloseComponent();
                }
                else if (Group != null)
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "grid-x grid-margin-x");

                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "cell large-4  small-12 large-order-2");
                    builder.OpenComponent<_EntryList>(48);
                    builder.AddComponentParameter(49, "Vehicles", Vehicles);
                    // When _EntryList reports a completed application, it calls OnAppliedSuccess,
                    // which switches this view to the confirmation.
                    builder.AddComponentParameter(50, "OnAppliedSuccess", EventCallback.Factory.Create<ApplicationDTO>(this, OnAppliedSuccess));
                    builder.AddComponentParameter(51, "OnRefreshVehicleList", EventCallback.Factory.Create(this, OnRefreshVehicleList));
                    builder.AddComponentParameter(52, "OnRefresh", EventCallback.Factory.Create(this, OnRefresh));
                    builder.AddComponentParameter(53, "Group", Group);
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.AddMarkupContent(54, " ");
                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "cell large-8 small-12 large-order-1");
                    // Vehicles cannot be null here, because the null case was handled by the error
                    // branch above.
                    if (Vehicles.Count == 0)
                    {
                        builder.AddMarkupContent(57, "<p><b>You have not added any vehicles to your garage yet.</b> Please add a new vehicle to start your application process</p>");
                    }
                    else
                    {
                        foreach (var vehicle in Vehicles)
                        {
                            builder.OpenComponent<_Vehicle>(58);
                            builder.AddComponentParameter(59, "Widget", Widget);
                            // Each vehicle gets the variants of the first base product, or null
                            // when the widget has no base products.
                            builder.AddComponentParameter(60, "Products", Widget.BaseProducts.FirstOrDefault()?.Variants);
                            builder.AddComponentParameter(61, "DisplayCar", vehicle);
                            // Choosing a package only redraws the top bar, while a change to a
                            // vehicle also reloads the vehicle list.
                            builder.AddComponentParameter(62, "OnPackageSelected", EventCallback.Factory.Create(this, OnRefresh));
                            builder.AddComponentParameter(63, "OnRefresh", EventCallback.Factory.Create(this, OnRefreshVehicleList));
                            builder.CloseComponent();
                        }
                    }

                    builder.OpenElement(64, "a");
                    builder.AddAttribute(65, "class", "button expanded");
                    builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { newVehicle = new DisplayVehicleDTO(); }));
                    builder.AddContent(67, "Add New Vehicle");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // The edit dialog is rendered after the grid container has closed, so it appears
            // whichever branch above was taken, including the loading and error states.
            if (newVehicle != null)
            {
                builder.OpenComponent<_VehicleEdit>(68);
                builder.AddComponentParameter(69, "DisplayCar", newVehicle);
                builder.AddComponentParameter(70, "OnClosed", EventCallback.Factory.Create(this, () => { newVehicle = null; }));
                // Saving refreshes the list but leaves newVehicle set; only OnClosed removes the
                // dialog.
                builder.AddComponentParameter(71, "OnUpdated", EventCallback.Factory.Create(this, OnRefreshVehicleList));
                builder.CloseComponent();
            }
        }

        protected override void OnInitialized()
        {
            _loading = false;

            // Overrides the shared top bar's basket icon with a fragment that reads Vehicles when
            // the top bar renders, so a changed list shows after the next NotifyOnRefresh; Dispose
            // undoes this.
            TopBarIconService.BasketIcon = builder =>
            {
                builder.OpenComponent<_BasketIconOverride>(0);
                builder.AddAttribute(1, "Vehicles", Vehicles);
                builder.CloseComponent();
            };

            TopBarIconService.NotifyOnRefresh();
        }
        public async Task OnAppliedSuccess(ApplicationDTO appliedApplication)
        {
            // The application is stored before the refresh, so the StateHasChanged inside
            // OnRefreshVehicleList already renders the confirmation.
            _appliedApplication = appliedApplication;
            await OnRefreshVehicleList();
        }
        public async Task OnRefreshVehicleList()
        {
            // Waits for the display-car service to finish its vehicle refresh, then re-renders
            // this component and lastly the top bar.
            await DisplayCarService.NotifyRefreshVehicles();
            StateHasChanged();
            TopBarIconService.NotifyOnRefresh();
        }

        private void OnRefresh()
        {
            TopBarIconService.NotifyOnRefresh();
        }

        private async Task OnClickGroup(ClubDTO? club)
        {
            // Guid.Empty is the value sent for the individual choice; a club sends its approved
            // entry's group id instead.
            var groupId = Guid.Empty;
            if (club != null)
            {
                groupId = club.GroupEntry.GroupId!.Value;
            }

            await OnChangeGroup.InvokeAsync(groupId);
        }

        private async Task OnGroupSelected(ChangeEventArgs e)
        {
            // Values that do not parse as a Guid are ignored, and the parent is not notified.
            if (Guid.TryParse(e.Value.ToString(), out var groupId))
            {
                await OnChangeGroup.InvokeAsync(groupId);
            }
        }

        #region Service Injections
        [Inject]
        private TopBarIconService TopBarIconService { get; set; } = default!;
        [Inject] private IToastService ToastService { get; set; } = default!;
        [Inject] private IModalService ModalService { get; set; } = default!;
        [Inject] private IProductService ProductService { get; set; } = default!;
        [Inject] private IConfiguration configuration { get; set; } = default!;
        [Inject] private ILogger<_Garage> logger { get; set; } = default!;
        [Inject] private IDisplayCarService DisplayCarService { get; set; } = default!;

        [Inject]
        private NavigationManager NavManager { get; set; } = default!;
        /// <summary>
        /// Starts true and is set false in OnInitialized; while it is true the render shows
        /// _Loading in place of the content.
        /// </summary>
        bool _loading { get; set; } = true;
        #endregion
        #region Disposal

        public void Dispose()
        {
            // Removes the override installed in OnInitialized and redraws the top bar, so it stops
            // rendering this component's vehicles.
            TopBarIconService.BasketIcon = null;
            TopBarIconService.NotifyOnRefresh();
        }
        #endregion
    }
}
