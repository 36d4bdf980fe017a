/*
 * Holds one club's identity and codes with its package allocations and named metric totals.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class VMClubData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int? ClubCode { get; set; }
        public string ParkingCode { get; set; }
        public List<Package> Packages { get; set; }
        public List<Statistic> Totals { get; set; }

        public class Package
        {
            public string Name { get; set; }
            public int Amount { get; set; }
            /// <summary>
            /// Nullable, so a package may have no Maximum, while Amount as an int always holds a
            /// number.
            /// </summary>
            public int? Maximum { get; set; }
        }

        public class Statistic
        {
            public string Metric { get; set; }
            public int Value { get; set; }
        }
    }
}
