/*
 * Loads events from the track-entry service once, groups them by calendar month in date order, and
 * lets the user narrow the view by month, venue and class. Initialization builds the month and
 * venue option lists and selects every option. Each filter change stores the new selection,
 * rebuilds _groupedEvents from the full _events list and requests a re-render.
 */
using Blazored.FluentValidation;
using DORRIMEX.CMS.Common.DTOs.Event;
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using DORRIMEX.CMS.Common.Helpers;
using DORRIMEX.CMS.Common.Interfaces;
using DORRIMEX.CMS.Common.Widgets;
using DORRIMEX.CMS.Module.TrackEntry.Components.CheckIn;
using DORRIMEX.CMS.Shared.UI.Components.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace DORRIMEX.CMS.Module.TrackEntry.Widgets
{
    public partial class _Calendar
    {
        /// <summary>
        /// Stays true until OnInitializedAsync has fetched and grouped the events.
        /// </summary>
        private bool _loading = true;
        private List<EventInfoDTO> _events = new List<EventInfoDTO>();
        /// <summary>
        /// "All" means no class filter. Any other value is compared with the text of each event's
        /// SubClassification.
        /// </summary>
        private string _selectedClass = "All";
        /// <summary>
        /// Holds YearMonth Id strings, not month names.
        /// </summary>
        private List<string> _selectedMonths = new List<string>();
        private List<string> _selectedVenues = new List<string>();

        private List<YearMonth> _months = new List<YearMonth>();
        /// <summary>
        /// Null until initialization finishes.
        /// </summary>
        private List<GroupedEventInfo> _groupedEvents;
        private List<string> _venues = new List<string>();

        private class YearMonth
        {
            /// <summary>
            /// A new Guid for each instance. Because _months is built only once, these Ids stay
            /// stable for the component's lifetime and serve as the month option keys.
            /// </summary>
            public Guid Id { get; set; } = Guid.NewGuid();
            public string Year { get; set; }
            public string Month { get; set; }
        }

        private class GroupedEventInfo
        {
            public string Year { get; set; }
            public string Month { get; set; }
            public List<EventInfoDTO> Events { get; set; } = new List<EventInfoDTO>();
        }

        [Parameter] public PageWidget Widget { get; set; }
        
        [Inject] private IProductService ProductService { get; set; }
        [Inject] private ITrackEntryService TrackEntryService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            _events = await TrackEntryService
                .GetEvents();

            // Ordering before grouping keeps groups and their events in date order. For example,
            // events in month 3 of 2024 form one group with Year "2024" and Month "March", where
            // the name follows the current culture.
            _groupedEvents = _events
                .OrderBy(d => d.Date)
                .GroupBy(d => new { d.Date.Year, d.Date.Month })
                .Select(g => new GroupedEventInfo
                {
                    Year = g.Key.Year.ToString(),
                    Month = new DateTime(g.Key.Year, g.Key.Month, 1).ToString("MMMM"),
                    Events = g.ToList()
                })
                .Distinct()
                .ToList(); ;

            // Uses the same grouping without the events, giving one filter option per month.
            _months = _events
                .OrderBy(d => d.Date)
                .GroupBy(d => new { d.Date.Year, d.Date.Month })
                .Select(g => new YearMonth
                {
                    Year = g.Key.Year.ToString(),
                    Month = new DateTime(g.Key.Year, g.Key.Month, 1).ToString("MMMM"),
                })
                .Distinct()
                .ToList();

            // Every month starts selected, so all events show at first.
            foreach (var month in _months)
            {
                if (!_selectedMonths.Contains(month.Id.ToString()))
                {
                    _selectedMonths.Add(month.Id.ToString());
                }
            }

            // Inicializar los diferentes filtros
            _venues = _events
                .GroupBy(d => new { d.Venue.Id, d.Venue.FullName })
                .Select(s => s.Key.FullName.ToString())
                .ToList();

            // Venues were grouped by Id and FullName, so two venues sharing a name repeat in
            // _venues. The Contains check keeps each name once in the selection, which starts with
            // every venue.
            foreach (var venue in _venues)
            {
                if (!_selectedVenues.Contains(venue))
                {
                    _selectedVenues.Add(venue);
                }
            }

            _loading = false;
        }

        /// <summary>
        /// The incoming list of YearMonth Id strings replaces the previous selection.
        /// </summary>
        public void FilterChangeMonths(List<string> values)
        {
            _selectedMonths = values;
            FilterData();
        }

        public void FilterChangeVenues(List<string> values)
        {
            _selectedVenues = values;
            FilterData();
        }

        public void FilterChangeClass(string value) {
            _selectedClass = value;
            FilterData();
        } 

        /// <summary>
        /// Always starts from the full _events list, so the three filters combine on every call
        /// instead of narrowing earlier results.
        /// </summary>
        private void FilterData()
        {
            // Venues match by name only. An empty venue selection yields no events.
            var filteredEvents = _events.Where(e => _selectedVenues.Any(fv => fv == e.Venue.FullName)).ToList();

            if(_selectedClass != "All") filteredEvents = filteredEvents.Where(e => e.SubClassification.ToString() == _selectedClass).ToList();

            // This query is deferred and is evaluated again for each group below.
            var filteredMonths = _months.Where(m => _selectedMonths.Contains(m.Id.ToString()));            

            // The month filter is applied after grouping, by comparing each group's formatted
            // month name and year text with the selected YearMonth entries.
            _groupedEvents = filteredEvents
                .OrderBy(d => d.Date)
                .GroupBy(d => new { d.Date.Year, d.Date.Month })
                .Select(g => new GroupedEventInfo
                {
                    Year = g.Key.Year.ToString(),
                    Month = new DateTime(g.Key.Year, g.Key.Month, 1).ToString("MMMM"),
                    Events = g.ToList()
                })
                .Where(d => filteredMonths.Any(fm => fm.Month == d.Month && fm.Year == d.Year))
                .Distinct()
                .ToList();

            // Tells Blazor to re-render with the new groups.
            StateHasChanged();
        }
    }
}
