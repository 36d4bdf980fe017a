/*
 * A page widget for a checkout flow: event id, desktop and mobile banners, event name in two
 * parts, date, venue, circuit layout, logo, an admission ticket warning and a list of steps.
 */
using DORRIMEX.CMS.Common.Widgets;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shop
{
    public class CheckoutJourney : PageWidget
    {
        public Guid EventId { get; set; }
        public string MainImageBanner_Desktop { get; set; }
        public string MainImageBanner_Mobile { get; set; }
        public string EventNamePart1 { get; set; }
        public string EventNamePart2 { get; set; }
        public string EventDate { get; set; }
        public string VenueFullName { get; set; }
        public string CircuitLayout { get; set; }
        public string LogoImageUrl { get; set; }
        public List<Step> Steps { get; set; }

        public string AdmissionTicketWarning { get; set; }

        /// <summary>
        /// One step: its number, two names and a URL.
        /// </summary>
        public class Step
        {
            public int Number { get; set; }
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string Url { get; set; }
        }
    }
}
