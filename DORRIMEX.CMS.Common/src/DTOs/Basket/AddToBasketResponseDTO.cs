/*
 * Returns the result of adding to the basket: an eAddBasketResult code, the basket item id, the
 * basket, and any optional extras as product variants.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.DTOs.Basket
{
    public class AddToBasketResponseDTO
    {
        public eAddBasketResult Result { get; set; }

        public Guid BasketItemId { get; set; }
        public BasketDTO Basket { get; set; }
        public List<ProductVariantDTO> OptionalExtras { get; set; }

    }
}
