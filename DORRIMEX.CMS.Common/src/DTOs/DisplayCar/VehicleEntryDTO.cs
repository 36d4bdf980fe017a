/*
 * Flattens one vehicle entry into an event: event, group, vehicle and product identifiers and
 * names, with an eEntryStatus and an integer Position.
 */
using DORRIMEX.CMS.Common.Enumerations;
using System;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class VehicleEntryDTO
    {
        public int EventId { get; set; }
        public string EventName { get; set; }
        public Guid GroupId { get; set; }
        public string GroupName { get; set; }
        public string Registration { get; set; }
        public Guid VehicleId { get; set; }
        public string VehicleDescription { get; set; }
        public Guid ItemId { get; set; }
        public string EventProductName { get; set; }
        public eEntryStatus Status { get; set; }
        public int Position { get; set; }
    }
}
