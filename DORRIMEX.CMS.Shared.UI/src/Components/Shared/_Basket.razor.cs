/*
 * Renders the shopping basket panel by building the render tree by hand. It has a title bar with
 * an optional formatted total, a body that lists item groups and any delivery option through
 * _BasketItem children, and a footer with an optional section outlet and an empty-basket link. The
 * basket arrives as a parameter. The basket service's update event drives a reservation countdown:
 * each update recomputes the time left from the basket's UTC expiry and starts or stops a
 * one-second timer. Each timer tick subtracts a second locally and re-renders through InvokeAsync,
 * and a warning toast appears when the time reaches zero.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using System.Timers;
using DORRIMEX.CMS.Common.DTOs.Basket;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Shared.UI.Components.Shared;

/// <summary>
/// Applies the nested attribute class declared at the end of this class, which selects the
/// interactive WebAssembly render mode for this component.
/// </summary>
[_Basket.InteractiveWebAssemblyRenderMode]

public class _Basket : ComponentBase, IDisposable
{
    [Inject] IStringLocalizer<_Basket> L { get; set; }
    [Parameter] public bool ShowTotal { get; set; } = true;
    [Parameter] public bool Popup { get; set; } = false;
    [Parameter] public bool IsSummary { get; set; } = false;
    [Parameter] public bool IsCheckout { get; set; } = false;

    [Parameter] public BasketDTO BasketDTO { get; set; }

    [Inject] IToastService ToastService { get; set; }
    [Inject] IModalService ModalService { get; set; }
    [Inject] IWebBasketService BasketService { get; set; }

    /// <summary>
    /// Time left on the reservation. Null means no countdown is rendered. Each basket update sets
    /// it from the expiry, and each timer tick lowers it by one second.
    /// </summary>
    TimeSpan? _timeTillExpire { get; set; }
    private System.Timers.Timer? _timer;
    private TimeSpan _oneSecond = new TimeSpan(0, 0, 1);

    /// <summary>
    /// Sequence numbers belong to each call site, not to each pass of a loop, so every group and
    /// item reuses the same numbers and the diff can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null basket or a null total gives an empty string. Otherwise the total is formatted to
        // two decimal places in the basket's currency.
        var total = BasketDTO?.TotalPrice.HasValue == true
            ? CurrencyFormatter.ToFormattedCurrencyString(BasketDTO.TotalPrice, BasketDTO.CurrencyCode, 2)
            : "";

        // Clearing the total makes the check inside the ShowTotal block fail, so checkout still
        // renders the shrink cell but leaves it empty.
        if (IsCheckout)
        {
            total = "";
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "basket " + (Popup ? "pop-up" : ""));

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "title");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid-x");
        builder.AddMarkupContent(6, "<div class=\"cell shrink\"><i class=\"fas fa-basket-shopping\"></i></div>\r\n            ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "cell auto v-align-text");
        builder.OpenElement(9, "span");
        // Summary and checkout views share the "Summary" heading. Every other view shows "Your
        // Basket".
        builder.AddContent(10, (IsSummary || IsCheckout ? L["Summary"] : L["Your Basket"]).Value);
        builder.CloseElement();
        builder.CloseElement();

        if (ShowTotal)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "cell shrink v-align-text");

            // The label and the amount render only as a pair. A blank currency code or an empty
            // total leaves the cell empty.
            if (!string.IsNullOrWhiteSpace(BasketDTO?.CurrencyCode) && !string.IsNullOrEmpty(total))
            {
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "total-lbl");
                builder.AddContent(15, L["Total"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n                        ");
                builder.OpenElement(17, "span");
                builder.AddAttribute(18, "class", "total");
                builder.AddContent(19, string.IsNullOrEmpty(total) ? "" : total);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n    ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "body");

        // A null basket means no data yet, so a loading component replaces the whole body,
        // countdown included.
        if (BasketDTO == null)
        {
            builder.OpenComponent<_Loading>(23);
            builder.CloseComponent();
        }
        else
        {
            if (_timeTillExpire.HasValue)
            {
                builder.OpenElement(24, "h4");
                builder.AddAttribute(25, "class", "expiry-timer");
                builder.OpenElement(26, "span");
                builder.AddContent(27, L["Reserved for"].Value);
                builder.OpenElement(28, "em");
                // Minutes is the TimeSpan component, not TotalMinutes. For example, 1 hour 5
                // minutes 3 seconds shows as 5:03, and 4 minutes 7 seconds shows as 4:07 because
                // the seconds are padded to two digits.
                builder.AddContent(29, _timeTillExpire.Value.Minutes);
                builder.AddContent(30, ":");
                builder.AddContent(31, _timeTillExpire.Value.Seconds.ToString("00"));
                builder.CloseElement();
                builder.AddContent(32, " ");
                builder.AddContent(33, L["min"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }

            // A null TotalItems counts as zero and shows the empty-basket message instead of the
            // item list.
            if ((BasketDTO?.TotalItems ?? 0) == 0)
            {
                builder.OpenElement(34, "p");
                builder.AddContent(35, L["You haven't added anything into your basket yet"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "items");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "scrollable");

                // Null groups are skipped. A delivery option below still renders.
                if (BasketDTO?.ItemGroups != null)
                {
                    foreach (var group in BasketDTO.ItemGroups)
                    {
                        builder.OpenElement(40, "div");
                        builder.AddAttribute(41, "class", "group-info");
                        builder.OpenElement(42, "div");
                        builder.AddAttribute(43, "class", "group-title");
                        builder.OpenElement(44, "span");
                        builder.AddAttribute(45, "class", "group-name");
                        builder.AddContent(46, group.Name);

                        if (!string.IsNullOrEmpty(group.VenueFullName))
                        {
                            builder.OpenElement(47, "em");
                            builder.AddContent(48, group.VenueFullName);
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(49, "\r\n                            ");
                        builder.OpenElement(50, "div");
                        builder.AddAttribute(51, "class", "group-body");

                        foreach (var item in group.Items)
                        {
                            // Each item component gets the whole basket, its own item and the
                            // checkout flag.
                            builder.OpenComponent<_BasketItem>(52);
                            builder.AddComponentParameter(53, "Basket", BasketDTO);
                            builder.AddComponentParameter(54, "Item", item);
                            builder.AddComponentParameter(55, "IsCheckout", IsCheckout);
                            builder.CloseComponent();
                        }

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }

                // The delivery option renders as its own group under a localized heading and
                // reuses the item component.
                if (BasketDTO?.DeliveryOption != null)
                {
                    builder.OpenElement(56, "div");
                    builder.AddAttribute(57, "class", "group-info");
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "group-title");
                    builder.OpenElement(60, "span");
                    builder.AddAttribute(61, "class", "group-name");
                    builder.AddContent(62, L["Delivery"].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(63, "\r\n                        ");
                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "group-body");
                    builder.OpenComponent<_BasketItem>(66);
                    builder.AddComponentParameter(67, "Basket", BasketDTO);
                    builder.AddComponentParameter(68, "Item", BasketDTO.DeliveryOption);
                    builder.AddComponentParameter(69, "IsCheckout", IsCheckout);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.AddMarkupContent(70, "\r\n    ");

        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "footer");

        if (Popup)
        {
            // In popup mode, content supplied elsewhere to a section named
            // "basket-button-container" appears inside this footer.
            builder.OpenComponent<SectionOutlet>(73);
            builder.AddComponentParameter(74, "SectionName", "basket-button-container");
            builder.CloseComponent();
        }

        // With a null basket the lifted comparison is false, so the link appears only outside
        // checkout and only when at least one item exists.
        if (!IsCheckout && BasketDTO?.TotalItems > 0)
        {
            builder.OpenElement(75, "a");
            builder.AddAttribute(76, "class", "empty-basket");
            builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EmptyBasket));
            builder.AddContent(78, L["Empty basket"].Value);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The timer is created once and kept stopped until a basket update starts it. AutoReset keeps
    /// it firing every second once running. The subscription here is undone in Dispose.
    /// </summary>
    protected override void OnInitialized()
    {
        if (_timer == null)
        {
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Stop();
        }

        BasketService.OnBasketUpdated += OnBasketUpdated;
    }

    private void OnClickCheckout()
    {

        if (BasketDTO?.AnyItemsLoading == true)
        {
            return;
        }
    }

    /// <summary>
    /// The basket is emptied only when the confirmation modal returns true. The component does not
    /// change BasketDTO itself; the service call does the removal.
    /// </summary>
    private async Task EmptyBasket()
    {
        var result = await ModalService.Show(L["Empty basket"], L["Remove all the items in your basket. Are you sure?"], L["Remove All"], L["Cancel"]);

        if (result)
        {
            await BasketService.EmptyBasket();
        }
    }

    private async Task OnClickRemove(BasketItemDTO item)
    {
        if (item.Loading)
        {
            return;
        }

        item.Loading = true;

        await BasketService.RemoveItem(item.Id);

        item.Loading = false;
    }

    /// <summary>
    /// The countdown runs only when the basket has both an expiry and at least one item. Otherwise
    /// it is cleared and the timer stops. The timer starts only if it is not already running, so
    /// frequent updates reset the remaining time without restarting the tick cycle.
    /// </summary>
    private Task OnBasketUpdated(BasketDTO basket, bool fromInitialized)
    {
        if (basket?.Expiry != null && basket?.TotalItems > 0)
        {
            // Expiry is measured against UtcNow, so it is treated as UTC. For example, an expiry
            // of 10:15:00 at 10:00:30 gives 14 minutes 30 seconds.
            _timeTillExpire = basket.Expiry - DateTime.UtcNow;

            if (!_timer.Enabled)
            {
                _timer.Start();
            }
        }
        else
        {
            _timeTillExpire = null;
            _timer.Stop();
        }
        
        StateHasChanged();

        return Task.FromResult(0);
    }


    /// <summary>
    /// async void is needed because Elapsed is an ordinary event handler. It fires on a thread-pool
    /// thread, so the re-render goes through InvokeAsync to reach the renderer's context.
    /// </summary>
    private async void OnTimedEvent(Object sender, ElapsedEventArgs e)
    {
        // If the countdown was cleared between ticks, the timer shuts itself off here.
        if (!_timeTillExpire.HasValue)
        {
            _timer.Stop();

            return;
        }

        // Lowers the stored time instead of recomputing it from the expiry. The next basket update
        // corrects it.
        _timeTillExpire = _timeTillExpire.Value.Subtract(_oneSecond);

        await InvokeAsync(StateHasChanged);

        // The tick that reaches zero first renders 0:00, then stops the timer, so the expiry toast
        // appears once per countdown.
        if (_timeTillExpire.Value.TotalSeconds <= 0)
        {
            _timer.Stop();
            ToastService.ShowToast(L["Your basket has expired. Please add the items back in"], ToastLevel.Warning, 10, false);
        }
    }

    private async Task OnQuantityChanged(BasketItemDTO item, int value)
    {
        if (item.Loading)
        {
            return;
        }

        item.Loading = true;

        //*We don't want an instant response, we need to wait for the API so we can get updated info back e.g Tiers. This will ensure the responsiveness of the page
        if (value <= 0)
        {
            await BasketService.RemoveItem(item.Id);
        }
        else
        {
            var basket = await BasketService.ChangeQuantity(item.Id, value);

            if (basket == null)
            {
                ToastService.ShowToast(L["There was an error while trying to update your Basket. Please try again."], ToastLevel.Error, 2, false);

            }
        }

        item.Loading = false;
    }

    /// <summary>
    /// Removing the handler stops the service from calling back into a disposed component. The
    /// Elapsed handler is detached before the timer stops and is disposed.
    /// </summary>
    public void Dispose()
    {
        BasketService.OnBasketUpdated -= OnBasketUpdated;

        if (_timer != null)
        {
            _timer.Elapsed -= OnTimedEvent;
            _timer.Stop();
            _timer.Dispose();
        }
    }

    /// <summary>
    /// The render-mode attribute used on this class, fixed to interactive WebAssembly.
    /// </summary>
    private sealed class InteractiveWebAssemblyRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveWebAssembly;
    }
}
