namespace DORRIMEX.CMS.Common.DTOs.Product
{
    /// <summary>
    /// Represents the display information for an product image
    /// </summary>
    public class PictureDTO
    {
        /// <summary>
        /// The display order
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Represents a small low resolution image for the product
        /// </summary>
        public string? LowResUrl { get; set; }

        /// <summary>
        /// Represents a thubmnail image for the product
        /// </summary>
        public string? ThumbnailUrl { get; set; }

        /// <summary>
        /// Represents the image URL
        /// </summary>
        public string? Url { get; set; }

        /// <summary>
        /// Represents the position of the image on the card
        /// </summary>
        public string? Position { get; set; }
    }
}
