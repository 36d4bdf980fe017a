/*
 * Describes one delivery choice with a unit price, flags, counts and a list of allowed country
 * strings; CheckoutDTO holds a list of these.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Checkout
{
    public class DeliveryOptionDTO
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public decimal UnitPriceIncVAT { get; set; }

        public string Description { get; set; }

        public bool Electronic { get; set; }

        public bool Loading { get; set; }

        public int ProductCount { get; set; }

        public int Count { get; set; }

        public List<string> AllowedCountries { get; set; }
    }
}
