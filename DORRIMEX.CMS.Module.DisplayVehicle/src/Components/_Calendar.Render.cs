/*
 * Renders the event calendar by hand-built Blazor markup. While `_loading` is set it shows only
 * the `_Loading` component. Once `_events` is filled, it groups the events into month sections
 * ordered by year and then month, and each section holds one linked card per event. `_loading` and
 * `_events` are both set by `OnInitializedAsync` in the other part of this class, so this method
 * only reads them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Shared.UI.Components.Shared;

namespace DORRIMEX.CMS.Module.DisplayVehicle.Components;

public partial class _Calendar:ComponentBase{

    [Inject]
    private NavigationManager NavManager { get; set; }
    [Inject]
    private IWebBasketService BasketService { get; set; }

    [Inject]
    private IDisplayCarService DisplayCarService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // `_loading` starts true and is cleared only after `GetEvents` returns, so the first
        // render shows just the loading component; the early return keeps the calendar markup out
        // of that render.
        if (_loading)
        {
            builder.OpenComponent<_Loading>(0);
            builder.CloseComponent();
            return;
        }

        // The null-conditional check is false for both a null and an empty list, so in either case
        // nothing at all is rendered, not even the outer container.
        if (_events?.Count > 0)
        {
            // `Distinct` compares the anonymous objects by the value of `Month` and `Year`, so
            // each calendar month yields one section. For example, events whose `LastDate` falls
            // in months 5, 3 and 5 of one year give two sections, month 3 and then month 5.
            var months = _events
                .Select(a => new { a.LastDate.Month, a.LastDate.Year })
                .Distinct()
                .OrderBy(a => a.Year)
                .ThenBy(b => b.Month)
                .ToList();

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "calendar-container");

            foreach (var month in months)
            {
                // The heading is built from the first day of the month; the "MMMM yyyy" format
                // uses the current culture, so the month name follows the thread's culture.
                var title = new DateTime(month.Year, month.Month, 1).ToString("MMMM yyyy");

                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "month");

                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "widget-header");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "grid-container");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "grid-x");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "cell auto text");
                builder.OpenElement(13, "h2");
                builder.OpenElement(14, "span");
                builder.AddContent(15, title);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(16, "<div class=\"logo\"><i class=\"fak fa-calreno-corner\"></i></div>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "grid-container");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "grid-x grid-margin-x grid-margin-y small-up-2 medium-up-3 large-up-4 grid-view calendar-shuffle-container");

                // For each month, the whole event list is scanned again. `Where` keeps list order,
                // so the cards within a month appear in the order the service returned them.
                foreach (var item in _events.Where(a => a.LastDate.Month == month.Month && a.LastDate.Year == month.Year).ToList())
                {
                    // A fixed generic image is used whenever the event's `ImageUrl` is null or
                    // empty.
                    var imageUrl = "https://static.example/manual/temp/new-website/calendar-img-generic.jpg";
                    if (!string.IsNullOrEmpty(item.ImageUrl))
                    {
                        imageUrl = item.ImageUrl;
                    }

                    // These sequence numbers are the same on every pass of the loop, as Blazor
                    // expects one number per source position. With no key set, the diff matches
                    // cards by their position.
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "cell calendar-item");
                    builder.OpenElement(23, "a");
                    builder.AddAttribute(24, "class", "event-info");
                    builder.AddAttribute(25, "href", item.CalendarUrl);

                    builder.OpenElement(26, "img");
                    builder.AddAttribute(27, "src", imageUrl);
                    builder.AddAttribute(28, "loading", "lazy");
                    builder.AddAttribute(29, "width", "400");
                    builder.AddAttribute(30, "height", "600");
                    builder.AddAttribute(31, "class", "main-image");
                    builder.CloseElement();

                    builder.AddMarkupContent(32, "<div class=\"overlay\"></div>");

                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "info");
                    builder.AddMarkupContent(35, "<div class=\"fill\"></div>");
                    builder.OpenElement(36, "h4");
                    builder.AddContent(37, item.Name);
                    builder.CloseElement();
                    builder.OpenElement(38, "h5");
                    // The card shows `item.Date` as given, while the month grouping uses
                    // `LastDate`.
                    builder.AddContent(39, item.Date);
                    builder.CloseElement();
                    builder.OpenElement(40, "h6");
                    builder.OpenElement(41, "b");
                    builder.AddContent(42, item.Venue);
                    builder.CloseElement();
                    builder.AddContent(43, " ");
                    // The space before this text is always written; the circuit layout is added in
                    // parentheses only when it is non-empty, otherwise an empty string follows.
                    builder.AddContent(44, !string.IsNullOrEmpty(item.CircuitLayout) ? "(" + item.CircuitLayout + ")" : "");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
