namespace DORRIMEX.CMS.Common.Enumerations
{
    /// <summary>
    /// Explicit values are kept stable because stored data depends on them, so do not renumber
    /// entries.
    /// </summary>
    public enum eAdditionalInfoType
    {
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
        TrackEntryPassenger = 118,
    }
}
