/*
 * Flattens one registration into a single record. It holds the person's name, date of birth and
 * contact details, the vehicle, and the order line with its prices and statuses. It also holds the
 * product and base-product rules, the transfer links with their statuses, and the VAT data. Status
 * fields are plain ints rather than enums, so any integer is accepted and comparing one with an
 * enum needs a cast, as GetEntryStatus does with (int)eOrderStatus.Complete.
 */
using DORRIMEX.CMS.Common.Enumerations;

namespace DORRIMEX.CMS.Common.DTOs.Shop;

public class RegistrationDTO
{
    public int? Id { get; set; }
    public string? Firstname { get; set; }
    public string? Surname { get; set; }
    /// <summary>
    /// Non-nullable, so an unset value is DateOnly.MinValue rather than null; an age computed from
    /// it cannot tell unset from real input.
    /// </summary>
    public DateOnly Dob { get; set; }
    public int? MakeId { get; set; }
    public string? MakeName { get; set; }
    public string? Model { get; set; }
    public int? VehicleCcs { get; set; }
    public string? Colour { get; set; }
    public string? Registration { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? GatePassPurchaseDate { get; set; }
    /// <summary>
    /// Nullable, unlike VehicleId, so an absent link stays null instead of 0.
    /// </summary>
    public int? TransferredFromId { get; set; }
    public int VehicleId { get; set; }
    public int? TransferredToId { get; set; }
    public int? ToyRunParticipants { get; set; }
    public string? AdditionalInformation { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public bool TermsAccepted { get; set; }
    public int? CountryId { get; set; }
    public bool GiftPack { get; set; }
    public Guid PublicId { get; set; }
    public bool DiscountAuthorised { get; set; }
    public bool SponsorshipEmails { get; set; }
    public int? TransferApprovalStatus { get; set; }
    public int LineId { get; set; }
    public string? DiscountAuthorisedBy { get; set; }
    public int? ProductId { get; set; }
    public int? OrderId { get; set; }
    public int? VersionId { get; set; }
    public int? Quantity { get; set; }
    public string? UnitOfMeasure { get; set; }
    public decimal? UnitPriceGross { get; set; }
    public decimal? SubTotalIncVAT { get; set; }
    public int? BuyerId { get; set; }

    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
    public bool AutoBookNewVersions { get; set; }
    public bool? IsOwner { get; set; }
    public bool CanChangeCountry { get; set; }
    public int DaysUntilEvent { get; set; }
    public int LineStatus { get; set; }
    public int BaseProductId { get; set; }

    public int? EventId { get; set; }

    public int? VariantId { get; set; }

    public int? VariantTypeId { get; set; }
    public int? ProductGroupId { get; set; }
    public int ProductStatus { get; set; }

    public int PaymentStatus { get; set; }

    public int? VatCodeId { get; set; }

    public int OrderStatus { get; set; }

    /// <summary>
    /// The Transfer-prefixed ints are non-nullable and default to 0, so 0 is what they hold when
    /// they are never set.
    /// </summary>
    public int TransferProductId { get; set; }

    public int TransferBaseProductId { get; set; }

    public int TransferOrderStatus { get; set; }

    public int TransferPaymentStatus { get; set; }

    public int TransferLineStatus { get; set; }

    public string? Postcode { get; set; }

    /// <summary>
    /// An unset DateTime here defaults to DateTime.MinValue. A validity window with both bounds
    /// unset therefore contains no real time.
    /// </summary>
    public DateTime ProductValidFrom { get; set; }

    public DateTime ProductValidTo { get; set; }

    public bool BaseProductIsAdmission { get; set; }

    public bool BaseProductCanSaleIfInvalid { get; set; }

    public bool BaseProductModelSupersedesValidation { get; set; } = false;

    public decimal? LineUnitPrice { get; set; }

    public string? ProductGroup { get; set; }

    public string? TransferProductName { get; set; }

    public decimal? UnitPriceIncVAT { get; set; }

    public bool ProductIsSales { get; set; }

    public int SellForMinutesAfterInvalidity { get; set; }

    /// <summary>
    /// There are three fixed name fields rather than a list, so at most three names travel with a
    /// registration, whatever ToyRunParticipants holds.
    /// </summary>
    public string? ToyRunParticipantName1 { get; set; }

    public string? ToyRunParticipantName2 { get; set; }

    public string? ToyRunParticipantName3 { get; set; }

    public decimal? GiftPackPrice { get; set; }

    public bool HasFinished { get; set; }

    public int? ExposureLimitId { get; set; }

    public int? ExposureLimitPurchasableMinutesBefore { get; set; }

    public bool HideInNavigator { get; set; }
    public int? BaseProductGroupId { get; set; }
    public DateTime ProductStart { get; set; }
    public DateTime ProductFinish { get; set; }

    public int VatRateId { get; set; }
    /// <summary>
    /// Carried as given; nothing here derives it from VatRateId or VatCodeId.
    /// </summary>
    public decimal VatRateValue { get; set; }
    
    public int? GetInNowProductId { get; set; }
}
