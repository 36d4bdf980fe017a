/*
 * Sorts event summaries into four lists that all use the one EventSummary type.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class VMApplicationSummary
    {
        public List<EventSummary> PendingClubApplications { get; set; }
        public List<EventSummary> PendingVehicleApplications { get; set; }
        public List<EventSummary> Events { get; set; }
        public List<EventSummary> PastEvents { get; set; }

        public class EventSummary
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime EndDate { get; set; }
            /// <summary>
            /// Per-event count, separate from the outer list of the same name; nothing here keeps
            /// the two in step.
            /// </summary>
            public int PendingClubApplications { get; set; }
            public int PendingVehicleApplications { get; set; }
        }
    }
}
