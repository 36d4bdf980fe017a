/*
 * A page widget listing events, each with a date range, venue, company, noise limits, track times
 * and a calendar status. Three getters turn FirstDate and LastDate into display text,
 * NoiseLimitLevel maps the static noise limit onto a colour name, and IsWithinDate tests a day
 * against the range.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.CALRENO
{
    public class UpcomingEvents : PageWidget
    {        

        public List<Event> Events { get; set; }


        public class Event
        {
            /// <summary>
            /// An event with no status set reads as DontShowOnCalendar, value 0.
            /// </summary>
            public enum eOnlineCalendarStatus
            {
                DontShowOnCalendar,
                ShowOnCalendarOnly,
                ShowTicketPage,
                ShowAll
            }

            public int EventID { get; set; }
            public string PublicID { get; set; }
            public string Name { get; set; }
            public string Venue { get; set; }
            public string VenueID { get; set; }
            public int CompanyID { get; set; }
            public int VenueOrder { get; set; }
            public string CircuitLayout { get; set; }
            public DateTime FirstDate { get; set; }
            public DateTime LastDate { get; set; }
            public string MoreInfoUrl { get; set; }
            public bool RedirectToOfficalWebsite { get; set; }
            public bool Featured { get; set; }
            public bool AvailableToHire { get; set; }
            public bool Hide { get; set; }
            public List<string> ImageUrls { get; set; }
            /// <summary>
            /// Starts from LastDate alone, swaps in a short range when the two values differ, then
            /// a range with both month names when the months differ; the later rule overwrites the
            /// earlier. "ddd" and "MMM" give culture-dependent abbreviated names.
            /// </summary>
            public string DateFormattedShort
            {
                // The != test compares full DateTime values, time included, so two times on the
                // same day still yield a range whose two days match.
                get
                {
                    //e.g. Sun 24
                    string retVal = LastDate.ToString("ddd dd MMM");

                    //e.g. Sat 23 - Sun 24
                    if (FirstDate != LastDate)
                        retVal = FirstDate.ToString("ddd dd") + " - " + LastDate.ToString("ddd dd MMM");

                    //e.g. Sat 30 Oct  - Sun 1 Nov
                    if (FirstDate.Month != LastDate.Month)
                        retVal = FirstDate.ToString("ddd dd MMM") + " - " + LastDate.ToString("ddd dd MMM");

                    return retVal;
                }
            }

            /// <summary>
            /// Builds exactly the same text as DateFormattedShort, by the same three steps.
            /// </summary>
            public string DateFormattedLong
            {
                get
                {
                    //e.g. Sun 24
                    string retVal = LastDate.ToString("ddd dd MMM");

                    //e.g. Sat 23 - Sun 24
                    if (FirstDate != LastDate)
                        retVal = FirstDate.ToString("ddd dd") + " - " + LastDate.ToString("ddd dd MMM");

                    //e.g. Sat 30 Oct  - Sun 1 Nov
                    if (FirstDate.Month != LastDate.Month)
                        retVal = FirstDate.ToString("ddd dd MMM") + " - " + LastDate.ToString("ddd dd MMM");

                    return retVal;
                }
            }

            
             /// <summary>
             /// Same three steps as the other two getters, but with day numbers and full month
             /// names joined by "/" instead of " - ", and no day names.
             /// </summary>
             public string DateFormattedMSVR
            {
                get
                {
                    //e.g. 24 November
                    string retVal = LastDate.ToString("dd MMMM");

                    //e.g. 23/24 November
                    if (FirstDate != LastDate)
                        retVal = FirstDate.ToString("dd") + "/" + LastDate.ToString("dd MMMM");

                    //e.g. 30 October/1 November
                    if (FirstDate.Month != LastDate.Month)
                        retVal = FirstDate.ToString("dd MMMM") + "/" + LastDate.ToString("dd MMMM");

                    return retVal;                }
            }
            public string TrackArea { get; set; }
            public decimal? NoiseLimitDriveBy { get; set; }
            public decimal? NoiseLimitStatic { get; set; }
            public bool NoiseLimitDriveByHide { get; set; }
            public bool NoiseLimitStaticHide { get; set; }
            public string CompanyName { get; set; }
            public string Format { get; set; }
            public TimeSpan? TrackStart { get; set; }
            public TimeSpan? TrackFinish { get; set; }

            public eOnlineCalendarStatus OnlineCalendarStatus { get; set; }

            /// <summary>
            /// Tests the thresholds from highest down with strict greater-than, so a value equal to
            /// a threshold drops to the next colour: 118 gives "Red", 119 "Black", 105 "Yellow", 98
            /// "White".
            /// </summary>
            public string NoiseLimitLevel
            {
                get
                {

                    // -1 is checked on its own first because it lies below every threshold and
                    // would otherwise give "White".
                    int unsilenced = -1;
                    int black = 118;
                    int red = 108;
                    int amber = 105;
                    int yellow = 102;
                    int green = 98;


                    if (NoiseLimitStatic == unsilenced)
                        return "Black";


                    // When NoiseLimitStatic is null every lifted comparison is false, so a missing
                    // value ends at "White".
                    if (NoiseLimitStatic > black)
                        return "Black";
                    else if (NoiseLimitStatic > red)
                        return "Red";
                    else if (NoiseLimitStatic > amber)
                        return "Amber";
                    else if (NoiseLimitStatic > yellow)
                        return "Yellow";
                    else if (NoiseLimitStatic > green)
                        return "Green";
                    return "White";
                }
            }

            /// <summary>
            /// Compares calendar days only, inclusive at both ends, so any time on FirstDate's or
            /// LastDate's day counts; if FirstDate falls after LastDate nothing matches.
            /// </summary>
            public bool IsWithinDate(DateTime date)
            {
                if ((date.Date >= FirstDate.Date)
                    && (date.Date <= LastDate.Date))
                {
                    return true;
                }
                else
                    return false;
            }
        }
    }


}
