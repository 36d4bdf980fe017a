/*
 * Describes a vehicle lookup as a tree of nested classes under one outer class. RootObject is the
 * top: Request carries package details and a DataKeys key, and Response carries status text, a
 * StatusInformation.Lookup block and DataItems, which splits into six sections: technical details,
 * SmmtDetails, status, registration, history and classification. Every property is a settable
 * auto-property, and nothing here holds logic. Most numbers are nullable and many fields are typed
 * object, so readers must handle null at each level and check runtime types before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORRIMEX.CMS.Common.DTOs.DisplayCar
{
    public class UKDVLAModel
    {
        /// <summary>
        /// Holds the single key the request carries; Request.DataKeys refers to this type, so the
        /// property and the class share a name.
        /// </summary>
        public class DataKeys
        {
            public string Vrm { get; set; }
        }

        /// <summary>
        /// Version numbers are plain ints, so an absent value reads as 0 rather than null, unlike
        /// most numbers below; RequestGuid is a string, so no Guid format check happens when it is
        /// set.
        /// </summary>
        public class Request
        {
            public string RequestGuid { get; set; }
            public string PackageId { get; set; }
            public int PackageVersion { get; set; }
            public int ResponseVersion { get; set; }
            public DataKeys DataKeys { get; set; }
        }

        /// <summary>
        /// Reached through Response.StatusInformation.Lookup; its StatusCode and StatusMessage are
        /// separate values from the pair directly on Response, and AdviceTextList entries are
        /// object, so each entry's type must be checked.
        /// </summary>
        public class Lookup
        {
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }
            public List<object> AdviceTextList { get; set; }
        }

        public class StatusInformation
        {
            public Lookup Lookup { get; set; }
        }

        /// <summary>
        /// Missing figures stay null instead of becoming 0, so test HasValue before arithmetic;
        /// Bore and Stroke are double while the cylinder and valve counts are int.
        /// </summary>
        public class Engine
        {
            public string CylinderArrangement { get; set; }
            public Nullable<double> Bore { get; set; }
            public string ValveGear { get; set; }
            public Nullable<int> ValvesPerCylinder { get; set; }
            public string PrimaryFuelFlag { get; set; }
            public string Aspiration { get; set; }
            public string Description { get; set; }
            public string Make { get; set; }
            public Nullable<double> Stroke { get; set; }
            public Nullable<int> NumberOfCylinders { get; set; }
            public string Location { get; set; }
        }

        /// <summary>
        /// DataVersionNumber is typed object here and in Performance, Dimensions and SmmtDetails,
        /// so its shape is not fixed by the type.
        /// </summary>
        public class General
        {
            public Engine Engine { get; set; }
            public string EuroStatus { get; set; }
            public object DataVersionNumber { get; set; }
            public string TypeApprovalCategory { get; set; }
            public string DrivingAxle { get; set; }
            public string PowerDelivery { get; set; }
        }

        /// <summary>
        /// ExtraUrban, Combined and UrbanCold carry the same two nullable fields but are distinct
        /// types, so one cannot be assigned to another; shared handling must copy field by field.
        /// </summary>
        public class ExtraUrban
        {
            public Nullable<double> Lkm { get; set; }
            public Nullable<double> Mpg { get; set; }
        }

        public class Combined
        {
            public Nullable<double> Lkm { get; set; }
            public Nullable<double> Mpg { get; set; }
        }

        public class UrbanCold
        {
            public Nullable<double> Lkm { get; set; }
            public Nullable<double> Mpg { get; set; }
        }

        /// <summary>
        /// Any of the three sections may be null; a chained read such as Consumption?.Combined?.Mpg
        /// yields null when one is missing.
        /// </summary>
        public class Consumption
        {
            public ExtraUrban ExtraUrban { get; set; }
            public Combined Combined { get; set; }
            public UrbanCold UrbanCold { get; set; }
        }

        public class Acceleration
        {
            public Nullable<double> Mph { get; set; }
            public Nullable<double> Kph { get; set; }
        }

        public class Power
        {
            public Nullable<double> Kw { get; set; }
            public Nullable<double> Bhp { get; set; }
            public Nullable<double> Rpm { get; set; }
        }

        public class Torque
        {
            public Nullable<double> Rpm { get; set; }
            public Nullable<double> FtLb { get; set; }
            public Nullable<double> Nm { get; set; }
        }

        /// <summary>
        /// Same two fields as Acceleration in the opposite order, yet a separate type that cannot
        /// stand in for it.
        /// </summary>
        public class MaxSpeed
        {
            public Nullable<double> Kph { get; set; }
            public Nullable<double> Mph { get; set; }
        }

        /// <summary>
        /// Co2 here is separate from VehicleRegistration.Co2Emissions and MotVed.VedCo2Emissions;
        /// the type does not keep the three in step.
        /// </summary>
        public class Performance
        {
            public Acceleration Acceleration { get; set; }
            public Power Power { get; set; }
            public object DataVersionNumber { get; set; }
            public Torque Torque { get; set; }
            public MaxSpeed MaxSpeed { get; set; }
            public Nullable<double> Co2 { get; set; }
        }

        /// <summary>
        /// Only the Nullable&lt;double&gt; and Nullable&lt;int&gt; members can be used numerically
        /// as they are; most weights, wheel base, load length and payload volume are object, so
        /// their runtime type must be checked first.
        /// </summary>
        public class Dimensions
        {
            public object PayloadVolume { get; set; }
            public string RigidArtic { get; set; }
            public Nullable<double> CarLength { get; set; }
            public object DataVersionNumber { get; set; }
            public Nullable<double> Width { get; set; }
            public Nullable<double> Height { get; set; }
            public object GrossTrainWeight { get; set; }
            public object WheelBase { get; set; }
            public object GrossCombinedWeight { get; set; }
            public Nullable<int> NumberOfAxles { get; set; }
            public object PayloadWeight { get; set; }
            public Nullable<double> KerbWeight { get; set; }
            public object UnladenWeight { get; set; }
            public Nullable<int> NumberOfSeats { get; set; }
            public object LoadLength { get; set; }
            public string BodyShape { get; set; }
            public object GrossVehicleWeight { get; set; }
        }

        public class TechnicalDetails
        {
            public General General { get; set; }
            public Consumption Consumption { get; set; }
            public Performance Performance { get; set; }
            public Dimensions Dimensions { get; set; }
        }

        /// <summary>
        /// EngineCapacity is a string while NominalEngineCapacity is a nullable double, so
        /// comparing them needs parsing; VisibilityDate and SysSetupDate are strings and
        /// TerminateDate is object.
        /// </summary>
        public class SmmtDetails
        {
            public string BodyStyle { get; set; }
            public string CabType { get; set; }
            public Nullable<double> NominalEngineCapacity { get; set; }
            public string CountryOfOrigin { get; set; }
            public string DriveType { get; set; }
            public string VisibilityDate { get; set; }
            public string MarketSectorCode { get; set; }
            public string FuelType { get; set; }
            public string Transmission { get; set; }
            public string EngineCapacity { get; set; }
            public object TerminateDate { get; set; }
            public string SysSetupDate { get; set; }
            public object Series { get; set; }
            public string Marque { get; set; }
            public string ModelVariant { get; set; }
            public Nullable<int> NumberOfDoors { get; set; }
            public object DataVersionNumber { get; set; }
            public Nullable<int> NumberOfGears { get; set; }
            public string MarqueCode { get; set; }
            public string ModelCode { get; set; }
            public string Range { get; set; }
        }

        /// <summary>
        /// FirstYear and Standard type TwelveMonth as nullable double but SixMonth as object, while
        /// YearTwoToSix types both as object, so the same field name needs different handling per
        /// class.
        /// </summary>
        public class FirstYear
        {
            public Nullable<double> TwelveMonth { get; set; }
            public object SixMonth { get; set; }
        }

        public class YearTwoToSix
        {
            public object SixMonth { get; set; }
            public object TwelveMonth { get; set; }
        }

        public class PremiumVehicle
        {
            public YearTwoToSix YearTwoToSix { get; set; }
        }

        public class Standard
        {
            public object SixMonth { get; set; }
            public Nullable<double> TwelveMonth { get; set; }
        }

        public class VedRate
        {
            public FirstYear FirstYear { get; set; }
            public PremiumVehicle PremiumVehicle { get; set; }
            public Standard Standard { get; set; }
        }

        /// <summary>
        /// The VehicleStatus property here is object-typed and unrelated to the VehicleStatus class
        /// that wraps MotVed; MotDue, TaxDue and Message are object too.
        /// </summary>
        public class MotVed
        {
            public Nullable<double> VedCo2Emissions { get; set; }
            public object MotDue { get; set; }
            public string VedCo2Band { get; set; }
            public VedRate VedRate { get; set; }
            public string VedBand { get; set; }
            public object VehicleStatus { get; set; }
            public object Message { get; set; }
            public object TaxDue { get; set; }
        }

        public class VehicleStatus
        {
            public MotVed MotVed { get; set; }
        }

        /// <summary>
        /// Flags such as Scrapped, Exported and Imported are Nullable&lt;bool&gt;, so null is a
        /// third state apart from false. Dates are mixed: three are nullable DateTime, DateExported
        /// and DateScrapped are object, and YearOfManufacture and YearMonthFirstRegistered are
        /// strings.
        /// </summary>
        public class VehicleRegistration
        {
            public string FuelType { get; set; }
            public Nullable<bool> Scrapped { get; set; }
            public string EngineNumber { get; set; }
            public object WheelPlan { get; set; }
            public Nullable<bool> Exported { get; set; }
            public Nullable<double> GrossWeight { get; set; }
            public object CertificateOfDestructionIssued { get; set; }
            public string MvrisMakeCode { get; set; }
            public Nullable<double> Co2Emissions { get; set; }
            public string MakeModel { get; set; }
            public string DtpModelCode { get; set; }
            public Nullable<int> SeatingCapacity { get; set; }
            public string MvrisModelCode { get; set; }
            public string DoorPlan { get; set; }
            public string Model { get; set; }
            public string VinLast5 { get; set; }
            public string Transmission { get; set; }
            public string Vin { get; set; }
            public string Colour { get; set; }
            public object VinConfirmationFlag { get; set; }
            public string YearOfManufacture { get; set; }
            public string TransmissionCode { get; set; }
            public Nullable<int> GearCount { get; set; }
            public string DoorPlanLiteral { get; set; }
            public object PreviousVrmGb { get; set; }
            public Nullable<DateTime> DateFirstRegistered { get; set; }
            public object DateExported { get; set; }
            public string EngineCapacity { get; set; }
            public string DtpMakeCode { get; set; }
            public object PreviousVrmNi { get; set; }
            public string VehicleClass { get; set; }
            public Nullable<bool> Imported { get; set; }
            public Nullable<bool> VehicleUsedBeforeFirstRegistration { get; set; }
            public string YearMonthFirstRegistered { get; set; }
            public Nullable<double> MaxPermissibleMass { get; set; }
            public string TransmissionType { get; set; }
            public object AbiBrokerNetCode { get; set; }
            public Nullable<bool> ImportNonEu { get; set; }
            public string Make { get; set; }
            public string Vrm { get; set; }
            public Nullable<DateTime> DateOfLastUpdate { get; set; }
            public object DateScrapped { get; set; }
            public Nullable<DateTime> DateFirstRegisteredUk { get; set; }
        }

        /// <summary>
        /// One instance holds a single date; VehicleHistory.V5CCertificateList is a List of these,
        /// so the list property and its item type share a name.
        /// </summary>
        public class V5CCertificateList
        {
            public Nullable<DateTime> CertificateDate { get; set; }
        }

        /// <summary>
        /// Counts are nullable ints kept apart from their lists, and every list but
        /// V5CCertificateList is object, so nothing in the type ties a count to its list's size.
        /// </summary>
        public class VehicleHistory
        {
            public object ColourChangeCount { get; set; }
            public object KeeperChangesList { get; set; }
            public List<V5CCertificateList> V5CCertificateList { get; set; }
            public Nullable<int> NumberOfPreviousKeepers { get; set; }
            public object PlateChangeList { get; set; }
            public Nullable<int> V5CCertificateCount { get; set; }
            public object VicList { get; set; }
            public object ColourChangeList { get; set; }
            public Nullable<int> VicCount { get; set; }
            public Nullable<int> KeeperChangesCount { get; set; }
            public Nullable<int> PlateChangeCount { get; set; }
        }

        public class Mvris
        {
            public string MakeCode { get; set; }
            public string ModelCode { get; set; }
        }

        /// <summary>
        /// Smmt.Mvris holds make and model codes apart from VehicleRegistration.MvrisMakeCode and
        /// MvrisModelCode; nothing links the two copies.
        /// </summary>
        public class Smmt
        {
            public string Trim { get; set; }
            public string Range { get; set; }
            public Mvris Mvris { get; set; }
            public string Make { get; set; }
        }

        public class Dvla
        {
            public string Make { get; set; }
            public string MakeCode { get; set; }
            public string Model { get; set; }
            public string ModelCode { get; set; }
        }

        public class ClassificationDetails
        {
            public Smmt Smmt { get; set; }
            public Dvla Dvla { get; set; }
        }

        /// <summary>
        /// Six independent sections, any of which may be null; here VehicleStatus is the wrapper
        /// class, not MotVed's object-typed property.
        /// </summary>
        public class DataItems
        {
            public TechnicalDetails TechnicalDetails { get; set; }
            public SmmtDetails SmmtDetails { get; set; }
            public VehicleStatus VehicleStatus { get; set; }
            public VehicleRegistration VehicleRegistration { get; set; }
            public VehicleHistory VehicleHistory { get; set; }
            public ClassificationDetails ClassificationDetails { get; set; }
        }

        /// <summary>
        /// StatusCode is a string, so compare it as text rather than as a number.
        /// </summary>
        public class Response
        {
            public string StatusCode { get; set; }
            public string StatusMessage { get; set; }
            public StatusInformation StatusInformation { get; set; }
            public DataItems DataItems { get; set; }
        }

        /// <summary>
        /// Top of the tree; Request and Response sit side by side and either may be null.
        /// </summary>
        public class RootObject
        {
            public Request Request { get; set; }
            public Response Response { get; set; }
        }
    }
}
