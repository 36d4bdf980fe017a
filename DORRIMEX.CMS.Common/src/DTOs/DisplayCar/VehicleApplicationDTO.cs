/*
 * Links one vehicle, by Guid, description and registration, to its assigned event products and one
 * separate special-offer product.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class VehicleApplicationDTO
    {
        public Guid VehicleId { get; set; }
        public string VehicleDescription { get; set; }
        public string VehicleRegistration { get; set; }
        public List<EventProductDTO> AssignedEventProducts { get; set; }
        public EventProductDTO AdmissionSpecialOffer { get; set; }
    }
}
