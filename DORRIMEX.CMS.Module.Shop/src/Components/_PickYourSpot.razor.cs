/*
 * Shows a modal where the shopper picks spots on an SVG map for a basket product, one batch at a
 * time. It works between a server service (IAllocatedAreaService) and a JavaScript module. On
 * initialisation it imports the module, starts it with a .NET reference, and loads the current
 * batch. After each render it calls initMap once per map change. The script reports seat clicks
 * back to OnSeatClicked, which fills or clears entries of SpotsToPick and updates seat CSS
 * classes. Continue reserves the picks, marks spots someone else has taken, then loads the next
 * batch or refreshes the basket and raises OnContinue.
 */
using DORRIMEX.CMS.Shared.UI.Components;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using DORRIMEX.Blazor.Shared.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.DTOs.Shop;
using System.Web;
using Microsoft.AspNetCore.Components.Authorization;
using DORRIMEX.CMS.Shared;
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Module.Shop.Components
{
    public class _PickYourSpot : ComponentBase, IDisposable
    {
        private bool _jsInitilazed = false;
        /// <summary>
        /// Null until the import in OnInitializedAsync finishes; every map action and gap check
        /// goes through this module.
        /// </summary>
        private IJSObjectReference? _jsModule;
        /// <summary>
        /// Handed to the script's start function so it can call OnSeatClicked; released in Dispose.
        /// </summary>
        private DotNetObjectReference<_PickYourSpot>? _objRef;

        /// <summary>
        /// The current batch. It is null while loading, between batches and when load returns
        /// nothing. Picks are stored by changing its SpotsToPick entries in place.
        /// </summary>
        private PickYourSpotDTO? _pickYourSpot = null;
        /// <summary>
        /// True while Continue's reservation is running; it greys the Continue button and makes
        /// OnClickContinue return early if clicked again.
        /// </summary>
        private bool _adding = false;

        /// <summary>
        /// Zero means the map loaded; a negative initMap result is stored here, shown as the error
        /// code, and replaces the map with a Retry button.
        /// </summary>
        private int _errorLoadingMap = 0;
        private bool _loading = true;

        /// <summary>
        /// Starts true so the first render with data triggers initMap; Retry and a newly loaded
        /// batch set it again.
        /// </summary>
        private bool _mapChanged = true;

        /// <summary>
        /// Builds the modal by hand; while _pickYourSpot is null the title's interpolated names
        /// render as empty text.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<_Modal>(0);
            builder.AddComponentParameter(1, "Title", (object)$"Pick your {_pickYourSpot?.SpotName} for {_pickYourSpot?.BaseProductName}...");
            builder.AddComponentParameter(2, "Shown", true);
            builder.AddComponentParameter(3, "OnCancel", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClose));
            builder.AddComponentParameter(4, "Size", "large");

            builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
            {
                if (_loading)
                {
                    __builder2.AddMarkupContent(6, "<h3>Loading. Please Wait...</h3>\r\n            ");
                    __builder2.OpenComponent<_Loading>(7);
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenElement(8, "div");
                    __builder2.AddAttribute(9, "class", "pick-your-spot-container");

                    // After the first load this branch also covers the moment in OnClickContinue
                    // when the batch is set to null while the next one is fetched.
                    if (_pickYourSpot == null)
                    {
                        __builder2.AddMarkupContent(10, "<h5>All spots selected</h5>\r\n                ");
                        __builder2.AddMarkupContent(11, "<h5>Loading...</h5>\r\n                ");
                        __builder2.OpenComponent<_Loading>(12);
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        __builder2.OpenElement(13, "div");
                        __builder2.AddAttribute(14, "class", "grid-x");
                        __builder2.OpenElement(15, "div");
                        __builder2.AddAttribute(16, "class", "cell small-12 medium-auto");
                        __builder2.OpenElement(17, "h5");

                        // Example: 3 still to select with SpotName "Seat" renders "3 Seats still
                        // to select"; with 1 it renders "1 Seat".
                        if (_pickYourSpot.SpotsStillToSelect > 0)
                        {
                            __builder2.OpenElement(18, "b");
                            __builder2.AddContent(19, (object)_pickYourSpot.SpotsStillToSelect);
                            __builder2.AddContent(20, (object)" ");
                            __builder2.AddContent(21, (object)_pickYourSpot.SpotName);
                            __builder2.AddContent(22, (object)(_pickYourSpot.SpotsStillToSelect > 1 ? "s" : ""));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(23, "<span> still to select</span>");
                        }
                        else
                        {
                            __builder2.OpenElement(24, "span");
                            __builder2.AddContent(25, (object)"All ");
                            __builder2.AddContent(26, (object)_pickYourSpot.SpotName);
                            __builder2.AddContent(27, (object)"(s) selected");
                            __builder2.CloseElement();
                        }

                        // Lists the Ref of every filled entry, joined by commas, e.g. "- Selected:
                        // A1,A2".
                        if (_pickYourSpot.SpotsToPick.Where(s => s.Ref != null).Count() > 0)
                        {
                            __builder2.OpenElement(28, "span");
                            __builder2.AddAttribute(29, "style", "padding-left: 10px");
                            __builder2.AddContent(30, (object)"- Selected: ");
                            __builder2.AddContent(31, (object)string.Join(",", _pickYourSpot.SpotsToPick.Where(a => a.Ref != null).Select(a => a.Ref).ToList()));
                            __builder2.CloseElement();
                        }

                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(32, "\r\n                    ");
                        __builder2.OpenElement(33, "div");
                        __builder2.AddAttribute(34, "class", "cell small-12 medium-shrink text-right");
                        __builder2.OpenElement(35, "a");
                        // Greyed when no entry has a SpotId; if SpotsToPick were null, the lifted
                        // comparison null > 0 is false, so it is greyed too.
                        __builder2.AddAttribute(36, "class", "button secondary " + (_pickYourSpot.SpotsToPick?.Count(s => s.SpotId != null) > 0 ? "" : "disabled"));
                        __builder2.AddAttribute(37, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickClearSelected));

                        __builder2.AddMarkupContent(38, "<span>Clear Selected</span>");
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(39, "\r\n                        ");
                        __builder2.OpenElement(40, "a");
                        // Greyed while picks remain or a reservation is in progress;
                        // OnClickContinue repeats this same check itself.
                        __builder2.AddAttribute(41, "class", "button " + ((_pickYourSpot.SpotsStillToSelect > 0 || _adding) ? "disabled" : ""));
                        __builder2.AddAttribute(42, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickContinue));

                        if (_adding)
                        {
                            __builder2.AddMarkupContent(43, "<span>Adding...</span>");
                        }
                        else
                        {
                            __builder2.AddMarkupContent(44, "<span>Continue</span>\r\n                                <i class=\"fas fa-caret-right\"></i>");
                        }

                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.CloseElement();

                        if (_errorLoadingMap == 0)
                        {
                            __builder2.OpenElement(45, "div");
                            __builder2.AddAttribute(46, "id", "svg-container");
                            __builder2.AddAttribute(47, "class", "allocated-area-container " + (_pickYourSpot.SpotsStillToSelect > 0 ? "more-to-select" : ""));
                            __builder2.AddMarkupContent(48, "<div id=\"tool-tip\"></div>\r\n                            ");
                            __builder2.OpenElement(49, "div");
                            __builder2.AddAttribute(50, "class", "map-container");
                            // The SVG is inserted as raw markup without encoding; initMap then
                            // works on it after the render.
                            __builder2.AddContent(51, (MarkupString)(_pickYourSpot.SvgMap));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(52, "\r\n\r\n                            ");
                            __builder2.OpenElement(53, "div");
                            __builder2.AddAttribute(54, "class", "buttons");
                            __builder2.OpenElement(55, "a");
                            __builder2.AddAttribute(56, "class", "button small");
                            __builder2.AddAttribute(57, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickZoomOut));
                            __builder2.AddMarkupContent(58, "<i class=\"fas fa-minus\"></i>");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(59, "\r\n                                ");
                            __builder2.OpenElement(60, "a");
                            __builder2.AddAttribute(61, "class", "button small");
                            __builder2.AddAttribute(62, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickRecenter));
                            __builder2.AddMarkupContent(63, "<span>Reset</span>");
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(64, "\r\n                                ");
                            __builder2.OpenElement(65, "a");
                            __builder2.AddAttribute(66, "class", "button small");
                            __builder2.AddAttribute(67, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickZoomIn));
                            __builder2.AddMarkupContent(68, "<i class=\"fas fa-plus\"></i>");
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                            __builder2.CloseElement();
                        }
                        else
                        {
                            // Reached only after initMap returned a negative code, which is
                            // printed here.
                            __builder2.OpenElement(69, "p");
                            __builder2.AddAttribute(70, "class", "error");
                            __builder2.AddContent(71, (object)"Unfortunately we encountered a problem while loading the map. Please try clicking retry or let us know this error code: ");
                            __builder2.AddContent(72, (object)_errorLoadingMap);
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(73, "\r\n                        ");
                            __builder2.OpenElement(74, "a");
                            __builder2.AddAttribute(75, "class", "button");
                            __builder2.AddAttribute(76, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, OnClickRetry));
                            __builder2.AddMarkupContent(77, "<i class=\"fas fa-retry\"></i>\r\n                            ");
                            __builder2.AddMarkupContent(78, "<span>Retry</span>");
                            __builder2.CloseElement();
                        }
                    }
                    __builder2.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        [Parameter] public EventCallback OnClose { get; set; }
        [Parameter] public EventCallback OnContinue { get; set; }

        /// <summary>
        /// The module is imported and started before the data is loaded. OnAfterRenderAsync does
        /// nothing while _pickYourSpot is null, so by the time initMap runs, _jsModule is already
        /// set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _jsInitilazed = true;
            var module = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/DORRIMEX.CMS.Module.Shop/Components/_PickYourSpot.razor.js?v=3");
            _jsModule = module;
            _objRef = DotNetObjectReference.Create(this);
            await module.InvokeVoidAsync("start", _objRef);
            _pickYourSpot = await AllocatedAreaService.LoadPickYourSpot();
            // Cleared whether or not a batch came back; a null result shows the loading markup
            // inside the container.
            _loading = false;
        }

        /// <summary>
        /// Runs after every render but calls into the map only when a batch exists and _mapChanged
        /// is set.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_pickYourSpot != null)
            {
                if (_mapChanged)
                {
                    // Cleared before the await so a render during the interop call does not start
                    // initMap a second time.
                    _mapChanged = false;
                    int initMapResult = await _jsModule.InvokeAsync<int>("initMap");
                    // Only negative results count as failures; zero or positive results are
                    // ignored.
                    if (initMapResult < 0)
                    {
                        _errorLoadingMap = initMapResult;
                        await InvokeAsync(StateHasChanged);
                    }
                }
            }
        }


        /// <summary>
        /// Clearing the error lets the map div render again, and setting _mapChanged makes the next
        /// OnAfterRenderAsync run initMap on the freshly rendered SVG.
        /// </summary>
        private async Task OnClickRetry()
        {
            _errorLoadingMap = 0;
            _mapChanged = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Called from the script for each seat click. It toggles that seat between chosen and
        /// free. Example: clicking a seat already in SpotsToPick frees its entry; clicking a new
        /// seat fills the first empty entry.
        /// </summary>
        [Microsoft.JSInterop.JSInvokable] public async Task OnSeatClicked(Guid id, string? seatRef)
        {
            // Clears invalid markers left over from an earlier rejected pick before the new click
            // is judged.
            await _jsModule!.InvokeVoidAsync("removeAllInvalidSpotMarkers");

            // Deselecting changes only the local entry and the seat's class; the service is not
            // called here.
            if (_pickYourSpot.SpotsToPick.Any(a => a.SpotId == id))
            {
                var selectedSpot = _pickYourSpot!.SpotsToPick.FirstOrDefault(a => a.SpotId == id);
                if (selectedSpot == null)
                {
                    return;
                }
                

                selectedSpot.Ref = null;
                selectedSpot.SpotId = null;

                await _jsModule!.InvokeVoidAsync("removeSeatClass", id, "selected");
            }
            else
            {
                // An entry counts as free when its SpotId has no value.
                var spotToPick = _pickYourSpot!.SpotsToPick.FirstOrDefault(ss => !ss.SpotId.HasValue);

                // Every entry is filled, so the click is refused and the seat loses its selected
                // class, keeping the map in line with the entries.
                if (spotToPick == null)
                {
                    await _jsModule.InvokeVoidAsync("removeSeatClass", id, "selected");
                    return;
                }

                // Gap rules apply only when the batch asks for them; a refused pick drops the
                // seat's selected class and leaves the entries untouched.
                if (_pickYourSpot.ApplyRules)
                {
                    var canSelect = await CanSpotBeSelected(id);
                    if (!canSelect)
                    {
                        await _jsModule.InvokeVoidAsync("removeSeatClass", id, "selected");
                        return;
                    }
                }

                spotToPick.SpotId = id;
                spotToPick.Ref = seatRef;

                await _jsModule!.InvokeVoidAsync("addSeatClass", id, "selected");

                // Hides any warning toast from an earlier refused pick once a valid pick is made.
                ToastService.HideNow();
            }

            // Re-renders so the header, the selected list and the button states reflect the
            // changed entries.
            StateHasChanged();
        }

        private async Task OnClickZoomOut()
        {
            await _jsModule!.InvokeVoidAsync("zoomOut");
        }

        private async Task OnClickZoomIn()
        {
            await _jsModule!.InvokeVoidAsync("zoomIn");
        }

        private async Task OnClickRecenter()
        {
            await _jsModule!.InvokeVoidAsync("centerOnMap");
        }

        /// <summary>
        /// For each filled entry it tells the service to release the spot by BasketItemId and
        /// SpotId, then drops the map class and clears the entry. ToList fixes the set before
        /// entries are cleared during the loop.
        /// </summary>
        private async Task OnClickClearSelected()
        {
            foreach (var spotSelected in _pickYourSpot.SpotsToPick.Where(s => s.SpotId != null).ToList())
            {
                await AllocatedAreaService.UnselectSpot(spotSelected.BasketItemId, spotSelected.SpotId.Value);
                await _jsModule!.InvokeVoidAsync("removeSeatClass", spotSelected.SpotId, "selected");

                spotSelected.SpotId = null;
                spotSelected.Ref = null;
            }
        }

        /// <summary>
        /// Reserves all picks at once. A result of -1 on any spot, or a null list, keeps the picks
        /// and shows an error. A result of 1 marks that spot as taken by someone else.
        /// </summary>
        private async Task OnClickContinue()
        {
            if (_pickYourSpot?.SpotsStillToSelect > 0 || _adding)
            {
                return;
            }

            _adding = true;
            var result = await AllocatedAreaService.SelectSpots(_pickYourSpot.SpotsToPick);
            if (result == null || result.Any(s => s.Result == -1))
            {
                // _adding is reset on every early return so the button becomes usable again.
                ToastService.ShowToast($"Unfortunately there was an error while trying to reserve your {_pickYourSpot.SpotName}, please try again or contact us", Common.Enumerations.ToastLevel.Error);
                _adding = false;
                return;
            }

            // Taken spots are shown as booked and invalid and their entries are freed. The method
            // then returns without moving on, so the shopper picks replacements.
            if (result.Any(s => s.Result == 1))
            {
                var takenSpots = result.Where(r => r.Result == 1).ToList();

                foreach (var spot in takenSpots)
                {
                    await _jsModule!.InvokeVoidAsync("removeSeatClass", spot.SpotId, "selected");
                    await _jsModule.InvokeVoidAsync("addSeatClass", spot.SpotId, "booked");
                    await _jsModule.InvokeVoidAsync("addSeatClass", spot.SpotId, "invalid");

                    var selectedSpot = _pickYourSpot.SpotsToPick.FirstOrDefault(s => s.SpotId == spot.SpotId);
                    if (selectedSpot != null)
                    {
                        selectedSpot.SpotId = null;
                        selectedSpot.Ref = null;
                    }
                }
                ToastService.ShowToast($"Unfortunately somebody else has taken {string.Join(",", takenSpots.Select(s => s.Ref))} please select a different {_pickYourSpot.SpotName}", Common.Enumerations.ToastLevel.Warning);
                StateHasChanged();
                _adding = false;
                return;
            }

            // Read before the batch is cleared, because the flag lives on the object about to be
            // dropped.
            var more = _pickYourSpot.HasMoreToPick;

            // With the batch null, the render shows the loading markup while the next batch is
            // fetched.
            _pickYourSpot = null;

            if (more)
            {
                _pickYourSpot = await AllocatedAreaService.LoadPickYourSpot();
                if (_pickYourSpot != null)
                {
                    // The new batch brings its own SVG, so initMap must run again after the next
                    // render.
                    _mapChanged = true;
                }
            }

            // No further batch, or the load returned null: the basket is refreshed with false,
            // then the parent is told the step is done.
            if (_pickYourSpot == null)
            {
                await BasketService.GetBasketExt(false);
                await OnContinue.InvokeAsync();
            }

            _adding = false;
        }

        /// <summary>
        /// Applies two rules in order. First, if findFirstSingleGap reports a gap other than the
        /// clicked spot, that gap is marked invalid and the pick is refused. Second, only when this
        /// is the last spot to pick, any gaps reported for the final selection are marked invalid
        /// and the pick is refused.
        /// </summary>
        private async Task<bool> CanSpotBeSelected(Guid spotToBeSelected)
        {
            var singleGap = await FindFirstSingleGap();
            if (singleGap != null && singleGap.Id != spotToBeSelected)
            {
                await _jsModule.InvokeVoidAsync("addSeatClass", singleGap.Id, "invalid");
                ToastService.ShowToast($"You cannot reserve this {_pickYourSpot.SpotName} as there is a single empty place that needs to be selected first {singleGap.Ref}", Common.Enumerations.ToastLevel.Warning);
                return false;
            }

            // Check gaps at end
            if (_pickYourSpot.SpotsStillToSelect == 1)
            {
                var gaps = await CheckForGapsAtSelectionEnd(spotToBeSelected);
                if (gaps?.Count > 0)
                {
                    foreach (var gap in gaps)
                    {
                        await _jsModule.InvokeVoidAsync("addSeatClass", gap.Id, "invalid");
                    }

                    ToastService.ShowToast($"You cannot reserve this {_pickYourSpot.SpotName} as this would leave a single empty place ", Common.Enumerations.ToastLevel.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null result from the script means no such gap was found.
        /// </summary>
        private async Task<SpotDTO?> FindFirstSingleGap()
        {
            return await _jsModule.InvokeAsync<SpotDTO?>("findFirstSingleGap");
        }

        /// <summary>
        /// Sends the clicked id first, followed by every id already chosen. Example: clicking X
        /// with A and B chosen sends [X, A, B].
        /// </summary>
        private async Task<List<SpotDTO>> CheckForGapsAtSelectionEnd(Guid spotToBeSelected)
        {
            var selectedSpots = new List<Guid>();
            selectedSpots.Add(spotToBeSelected);
            selectedSpots
                .AddRange(_pickYourSpot!.SpotsToPick
                .Where(a => a.SpotId.HasValue)
                .Select(a => a.SpotId!.Value)
                .ToList());

            return await _jsModule.InvokeAsync<List<SpotDTO>>("checkForGapsAtSelectionEnd", selectedSpots);
        }

        [Inject] private IStringLocalizer<_JourneyStepButtons> L { get; set; }
        [Inject] private IAllocatedAreaService AllocatedAreaService { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IWebBasketService BasketService { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }


        /// <summary>
        /// Shape of the spots the script returns from the gap checks; Id is required and Ref is the
        /// label used in toasts.
        /// </summary>
        private class SpotDTO
        {
            public required Guid Id { get; set; }
            public string? Ref { get; set; }
        }

        /// <summary>
        /// Releases the .NET reference so the script can no longer call back into this component.
        /// </summary>
        public void Dispose() => _objRef?.Dispose();
    }
}
