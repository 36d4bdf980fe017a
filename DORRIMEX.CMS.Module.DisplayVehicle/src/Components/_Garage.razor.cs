/*
 * Blazor code-behind for a garage view that settles which entry group of an event the user is
 * working in and follows their vehicle applications. On initialization it puts a basket icon
 * override into the top bar, then resolves the group from the "group" query parameter, falling
 * back to the only group when exactly one exists, and finally clears the loading flag. The current
 * group, the club-select flag and the last applied application are fields shared by the click
 * handlers. Dispose removes the icon override and refreshes the top bar.
 */
using System.Web;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets.DisplayCar;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.CMS.Shared.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

    public partial class _Garage : IDisposable
    {
        [Parameter]
        public EventApply Widget { get; set; }

        [Parameter]
        public List<DisplayVehicleDTO> Vehicles { get; set; }

        [Parameter]
        public List<QuestionDTO> Questions { get; set; }

        [Parameter]
        public EventCallback<Guid> OnChangeGroup { get; set; }

        [Parameter]
        public List<ClubDTO> Clubs { get; set; }

        [Parameter]
        public EventCallback OnChangeToApplications { get; set; }

        [Inject]
        private TopBarIconService TopBarIconService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private IProductService ProductService { get; set; }

        [Inject]
        private IConfiguration configuration { get; set; }

        [Inject]
        private ILogger<_Garage> logger { get; set; }

        [Inject]
        private IDisplayCarService DisplayCarService { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        private bool _loading = true;
        private bool _showClubSelect;
        private DisplayVehicleDTO newVehicle;
        private ApplicationDTO _appliedApplication;

        private GroupDTO _group;

        private List<GroupDTO> _groups;

        /// <summary>
        /// Gets the CSS class for the spaces available based on the allocated and approved numbers.
        /// </summary>
        /// <param name="allocated">The allocated number of spaces.</param>
        /// <param name="approved">The approved number of spaces.</param>
        /// <returns>A string representing the CSS class: "sold-out", "low", "ok", or "good".</returns>
        private string GetSpacesAvaiableClass(int? allocated, int approved)
        {
            // Remaining is measured against the approved count, so more approved than allocated
            // gives a negative value that ends in "sold-out".
            var remaining = allocated - approved;

            // A null allocation makes remaining null, so both tests fail and the code carries on;
            // the next test then returns "good".
            if (allocated == 0 || remaining == 0)
            {
                return "sold-out";
            }

            // Testing approved for zero first keeps the percentage division below from dividing by
            // zero.
            if (approved == 0 || remaining == null)
            {
                return "good";
            }

            // Casting to decimal keeps the fraction before multiplying; for example, allocated 12
            // and approved 10 give remaining 2, which is 20 percent and so "ok".
            var percentageRemaining = (int)((decimal)remaining.Value / approved * 100);

            if (percentageRemaining >= 50)
            {
                return "good";
            }

            if(percentageRemaining >= 10)
            {
                return "ok";
            }

            if (percentageRemaining > 0)
            {
                return "low";
            }

            return "sold-out";
        }

        protected override void OnInitialized()
        {
            // The lambda reads the Vehicles property each time the icon renders, so it shows the
            // current parameter value rather than the value at initialization.
            TopBarIconService.BasketIcon = (builder) =>
            {
                builder.OpenComponent<_BasketIconOverride>(0);
                builder.AddAttribute(1, "Vehicles", Vehicles);
                builder.CloseComponent();
            };

            // Asks the top bar to re-render so the override appears.
            TopBarIconService.NotifyOnRefresh();
        }

        protected override async Task OnInitializedAsync()
        {

            var uri = new Uri(NavManager.Uri);
            // Lowercasing the query lets the "group" key match whatever its case, and
            // Guid.TryParse still accepts the lowercased hex.
            var queryParams = HttpUtility.ParseQueryString(uri.Query.ToLower());
            var groupParameter = queryParams.Get("group");

            if (!string.IsNullOrEmpty(groupParameter))
            {
                // The club selector stays visible unless the parameter parses and names an
                // existing group; a malformed or unknown id leaves it shown.
                _showClubSelect = true;

                if (Guid.TryParse(groupParameter, out var groupId))
                {
                    _group = await DisplayCarService.GetGroup(Widget.EventId, groupId);

                    if (_group != null)
                    {
                        _showClubSelect = false;
                    }
                }
            }

            // The group list is loaded whatever the query parameter held.
            _groups = await DisplayCarService.GetGroups(Widget.EventId);

            if(_group == null)
            {
                // Only a single group is chosen automatically; a null list, no groups or several
                // groups leave _group null.
                if (_groups?.Count == 1)
                {
                    _group = _groups.First();
                }
            }


            // Loading is cleared only after both service lookups have finished.
            _loading = false;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            Console.WriteLine($"_Garage - OnAfterRender - {firstRender}");
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            Console.WriteLine($"_Garage - OnAfterRenderAsync - {firstRender}");
            return Task.CompletedTask;
        }

        public async Task OnAppliedSuccess(ApplicationDTO appliedApplication)
        {
            // Kept so OnReturnToGarage can later check RequiresApproval.
            _appliedApplication = appliedApplication;
            await OnRefreshVehicleList();
        }

        public async Task OnRefreshVehicleList()
        {
            await DisplayCarService.NotifyRefreshVehicles();
            // The component re-renders before the top bar is asked to refresh.
            StateHasChanged();
            TopBarIconService.NotifyOnRefresh();
        }

        private void OnRefresh()
        {
            TopBarIconService.NotifyOnRefresh();
        }

        private async Task OnClickClub(ClubDTO club)
        {
            if(club != null)
            {
                var groupId = club.GroupEntry.GroupId.Value;
                // The group is fetched again from the service using the id taken from the club's
                // group entry.
                _group = await DisplayCarService.GetGroup(Widget.EventId, groupId);
            }
        }

        private async Task OnClubSelected(GroupDTO group)
        {
            _group = group;
            _showClubSelect = false;
            await DisplayCarService.NotifyRefreshVehicles();
            // Putting the tab and group into the URL lets a reload reopen the same group through
            // OnInitializedAsync.
            var url = NavManager.Uri.AddParameter("tab", "garage").AddParameter("group", group.Id.ToString());
            NavManager.NavigateTo(url, forceLoad: false);
        }

        private void OnClickSelectIndivdualGroup(GroupDTO group)
        {
            // Accepts only a group in which at least one day has availability above zero; a null
            // group makes the comparison false, so the current group is kept.
            if(!(group?.Days.Max(d => d.Available) > 0))
            {
                return;
            }

            _group = group;
        }

        private void OnClickChangeGroup()
        {
            foreach(var vehicle in Vehicles)
            {
                // Pending products are dropped from every vehicle when the group is left, while
                // entries with any other status are kept.
                vehicle.AssignedEventProducts.RemoveAll(ep => ep.Status == eEntryStatus.Pending);
            }

            _group = null;
        }

        private void OnReturnToGarage()
        {
            // An application that needs approval keeps the user in the garage; any other switches
            // the parent to the applications view.
            if(!_appliedApplication.RequiresApproval)
            {
                OnChangeToApplications.InvokeAsync();
            }
            _appliedApplication = null;
        }

        public void Dispose()
        {
            // Clearing the override on dispose stops the top bar from rendering this component's
            // basket icon after the component is gone.
            TopBarIconService.BasketIcon = null;
            TopBarIconService.NotifyOnRefresh();
        }

    }
