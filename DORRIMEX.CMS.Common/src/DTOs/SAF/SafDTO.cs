/*
 * Carries one order's data for display: identifiers and version numbers, and creation, signing and
 * cancellation times. It also holds company details, customer and address, an optional image,
 * terms as HTML, and lines whose subtotals are computed.
 */
using DORRIMEX.CMS.Common.DTOs.Consumer;
using DORRIMEX.CMS.Common.DTOs.DisplayCar;

namespace DORRIMEX.CMS.Common.DTOs.SAF;

public class SafDTO
{
    public int OrderId { get; set; }
    public int VersionId { get; set; }
    public int CreatedVersion { get; set; }
    public DateTime CreatedOn { get; set; }
    public int CreatedSessionId { get; set; }
    public bool Cancelled { get; set; }
    public DateTime? CancelledOn { get; set; }
    public DateTime SignedOn { get; set; }
    public string? CompanyName { get; set; }
    public Guid PublicId { get; set; }
    public bool HasImage { get; set; }
    public byte[]? Image { get; set; }
    public List<LineDTO>? Lines { get; set; }
    public AddressDTO? Address { get; set; } = null;
    public CustomerDTO? Customer { get; set; } = null;
    public string? SalesExecName { get; set; }
    public bool Redirect { get; set; }
    public string? TermsHTML { get; set; }

    /// <summary>
    /// Builds a data URI that can be used directly as an image source, e.g. bytes 0x01 0x02 become
    /// "data:image/png;base64,AQI=". It returns null when Image is null and does not check
    /// HasImage. The PNG media type is fixed whatever the bytes are.
    /// </summary>
    public string? Base64Image
    {
        get
        {
            if (Image == null)
                return null;

            return "data:image/png;base64," + Convert.ToBase64String(Image);
        }
    }

    public string? Venue { get; set; }
    public string? Location { get; set; }
    public string? TypeOfSale { get; set; }
    public string? CompanyAddress { get; set; }
    public string? VatNo { get; set; }
    public string? CompanyNo { get; set; }
    public string? PhoneNo { get; set; }
    public string? CurrencyCode { get; set; }

    public class LineDTO
    {
        public int LineId { get; set; }
        public string? Description { get; set; }
        public int Quantity { get; set; }
        public string? UnitOfMeasure { get; set; }
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// Computed on each read and never stored: Quantity 3 at UnitPrice 12.50 gives 37.50.
        /// </summary>
        public decimal SubTotal { get => Quantity * UnitPrice; }
        public int EventId { get; set; }
    }
}
