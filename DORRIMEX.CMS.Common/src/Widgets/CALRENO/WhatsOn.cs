
/*
 * Page widget listing days of events, each day split into two Event lists, Main and Eve. Each
 * event carries display data, track start and finish times, and a static noise limit that
 * NoiseLimitLevel turns into a colour band.
 */
namespace DORRIMEX.CMS.Common.Widgets.CALRENO;

public class WhatsOn : PageWidget
{
    public string? BaseUrl { get; set; }
    public List<Day>? Days { get; set; }
    public bool HideLink { get; set; }
    public string? VenueID { get; set; }
    public bool Homepage { get; set; }

    public class Day
    {
        public DateTime Date { get; set; }
        public List<Event>? Main { get; set; }
        public List<Event>? Eve { get; set; }
    }

    public class Event
    {
        public string? ImageUrl { get; set; }
        public string? Url { get; set; }
        public string? Name { get; set; }
        public bool ShowMoreInfo { get; set; }
        public bool Featured { get; set; }
        public decimal? NoiseLimitStatic { get; set; }
        public TimeSpan? TrackStart { get; set; }
        public TimeSpan? TrackFinish { get; set; }
        public string? CircuitLayout { get; set; }

        /// <summary>
        /// Bands use strict greater-than, checked from the top: 110 gives Red, exactly 118 gives
        /// Red, 105 gives Yellow, and -1 gives Black. A null limit fails every comparison and falls
        /// through to White, as do values of 98 or below.
        /// </summary>
        public string? NoiseLimitLevel
        {
            get
            {
                // Calculate noise limit level based on static value
                if (NoiseLimitStatic == -1) return "Black";
                if (NoiseLimitStatic > 118) return "Black";
                if (NoiseLimitStatic > 108) return "Red";
                if (NoiseLimitStatic > 105) return "Amber";
                if (NoiseLimitStatic > 102) return "Yellow";
                if (NoiseLimitStatic > 98) return "Green";
                return "White";
            }
        }

        public bool HasLiveTiming { get; set; }
        public bool OnlyShowOnResidents { get; set; }
    }
}
