/*
 * Groups ProductInfoDTO items under a Guid identifier and a name; SummaryDTO holds lists of it as
 * recommended products.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Catalog
{
    public class CollectionDTO
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<ProductInfoDTO> Products { get; set; }
    }
}
