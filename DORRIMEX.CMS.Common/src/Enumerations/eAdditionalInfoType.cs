/*
 * Names the kinds of extra data a record can carry, each with a fixed number. The numbers fall in
 * three ranges: 0 to 19 for participant, vehicle and track-entry details, 100 to 118 for item
 * behaviour and track-day settings, and 200 to 239 for entries the site's components use. Alias
 * names share the number of an existing entry.
 */
namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Explicit values are kept stable because stored data depends on them, so do not renumber
    /// entries.
    /// </summary>
    public enum eAdditionalInfoType
    {
        /// <summary>
        /// None is 0, so a field of this type that is never set reads as None.
        /// </summary>
        None = 0,
        ParticipantName = 1,
        ParticipantDob = 3,
        ParticipantDni = 4,
		VehicleDetails = 5,
        VehicleReg = 6,
        TrackEntryGroup = 7,
        LinkedTo = 13,

        TrackEntryInsuranceCompany = 14,
        TrackEntryInsuranceNumber = 15,
        TrackEntryInsuranceExpiryDate = 16,
        TrackEntryInsuranceContactNo = 17,

        TrackEntryVehicleNumber = 18,
        TrackEntryTransponder = 19,
        
        /// <summary>
        /// Values from 100 up act as item behaviour flags rather than participant or vehicle data.
        /// </summary>
        DisableQuantity = 100,
        DisableRemove = 101,

        SelectedInsuranceProduct = 102,
        SharedGarage = 103,
        TrackDayInsuranceUnder65 = 104,
        TrackDayInsuranceOver65 = 105,
        TrackDayInsuranceOwn = 106,

        TrackDayVehicleLabel = 107,
        TrackDayParticipantLabel = 108,
        PS_IsExclusiveHire = 109,
        TrackEntryGarage = 110,
        TrackEntryLiveTiming = 111,
        TrackEntryAdditionalParticipant = 112,

        ParticipantFirstname = 113,
        ParticipantSurname = 114,

        VehicleMake = 115,
        VehicleModel = 116,

        MinimumQuantity = 117,
        /// <summary>
        /// Each new entry needs a number not already listed, since reusing one turns the new name
        /// into an alias of the old entry.
        /// </summary>
        TrackEntryPassenger = 118,

        // The names the callers use for the entries above.
        DoB = ParticipantDob,
        /// <summary>
        /// Parsing either an alias or its target gives the same value, but ToString on that value
        /// may return either name, so compare values rather than names.
        /// </summary>
        DNI = ParticipantDni,
        EventEntryShareGarage = SharedGarage,
        TrackEntryParticipantLabel = TrackDayParticipantLabel,

        // Entries the site's components write and read; the server stores and echoes them.
        AltTableValue = 200,
        BuyByNumberOfTest = 201,
        CampingTicket = 202,
        CampingTicketsForPitch = 203,
        DateTime = 204,
        DeliveryDate = 205,
        Driver = 206,
        DriverFirstname = 207,
        DriverSurname = 208,
        EntryName = 209,
        EventEntryDriver = 210,
        EventEntryDriverFirstname = 211,
        EventEntryDriverSurname = 212,
        EventEntryParticipant = 213,
        For = 214,
        HideIndividualCancellation = 215,
        HideUpgrade = 216,
        Insurance_FederationAgeMin = 217,
        Insurance_FederationNotLicensedAgeMin = 218,
        IsCampingPitch = 219,
        LiveTimingOrderCarNumber = 220,
        LiveTimingOrderTimingInfo = 221,
        LiveTimingOrderTransponderNumber = 222,
        Meter = 223,
        ParentSiteUrl = 224,
        ParticipantType = 225,
        ProductVariantId = 226,
        SelectableText1 = 227,
        SelectableText2 = 228,
        SelectableText3 = 229,
        SelectableText4 = 230,
        ServicingPlanned = 231,
        Session = 232,
        ShowInsuranceFields = 233,
        SpecificDriverInsurance_Company = 234,
        SpecificDriverInsurance_ExpiryDate = 235,
        SpecificDriverInsurance_Number = 236,
        SpecificDriverInsurance_PhoneNumber = 237,
        Template = 238,
        Vehicle = 239,
    }
}
