/*
 * Property bags with no logic that hold the parsed record data. IURMaster ties one file together:
 * header fields naming tenant, branch and file, plus one property per reader in
 * IURMainDataFunction. Those properties are single objects for readers that yield one result (M0,
 * M6, M9, FreeForm, Identity) and lists for readers that yield one entry per line (M1 to M5).
 * Every parsed value stays the trimmed text cut from the file, so amounts, dates and times must be
 * converted by whatever consumes them.
 */
using System.Collections.Generic;

namespace SabreTourMonitoring.Model
{
    /// <summary>
    /// Its header properties have the same names and types as those in ConfigFileWatcher, such as
    /// CompanyName, TenentId, BranchId and SupplierCode, so those values can be copied across by
    /// name.
    /// </summary>
    public class IURMaster
    {
        public string CompanyName { get; set; }
        public string CompanyBranch { get; set; }
        public int TenentId { get; set; }
        public string TenentCode { get; set; }
        public int BranchId { get; set; }
        public string FileName { get; set; }
        public string IATANumber { get; set; }
        public string SupplierCode { get; set; }
        public string CreatedBy { get; set; }
        public string URL { get; set; }
        public FreeForm FreeForm { get; set; }
        public int ApiConfigId { get; set; }
        /// <summary>
        /// Filled by GetIurIdentity, which only wraps the Id argument.
        /// </summary>
        public Idenetity Identity { get; set; }
        public M0Segment M0Segments { get; set; }
        public List<M1Segment> M1SegmentList { get; set; }
        public List<M2Segment> M2SegmentList { get; set; }
        public List<M3Segment> M3SegmentList { get; set; }
        public M6Segment M6Segments { get; set; }
        public List<M4Segment> M4Segments { get; set; }
        public M9CustomerData M9Customer { get; set; }

        public List<M5SecondaryPassengerData> M5Segments { get; set; }
    }
    public class Idenetity
    {
        public string IdendityNumber { get; set; }

    }
    public class FreeForm
    {
        public string TicketingStaffName { get; set; }
        public string CustomerMasterCode { get; set; }

    }
    public class M0Segment
    {
        public string TransectionType { get; set; }
        public string IATANumber { get; set; }
        public string IURCreationDate { get; set; }
        public string PnrNumber { get; set; }
        /// <summary>
        /// GetM0Data never assigns this, so it keeps its default of 0 unless set elsewhere.
        /// </summary>
        public int NumberOfPax { get; set; }
        public string BookingAgentDutyLocator { get; set; }
        public string BookingAgentDutyCode { get; set; }
        public string BookingAgentSine { get; set; }
    }

    public class M1Segment
    {
        /// <summary>
        /// Always set for a name with no title. For a titled name it can stay null when the title
        /// was not found in the expected position.
        /// </summary>
        public string PassangerName { get; set; }
        public string PassengerManNumber { get; set; }
        /// <summary>
        /// The first two characters of the line two below the M1 line; null when that line is a
        /// single space.
        /// </summary>
        public string FareSegmentMarker { get; set; }
        /// <summary>
        /// F or M according to the title branch reached, and null when no branch set it.
        /// </summary>
        public string Gender { get; set; }
        /// <summary>
        /// Salutation, FirstName and LastName are filled only in some title branches. Where set,
        /// FirstName may still carry a prefix such as MST or MD.
        /// </summary>
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class M2Segment
    {
        public string PassangerType { get; set; }
        public string TCNNumber { get; set; }
        public string IntOrDomIndicator { get; set; }
        public string AirlineCode { get; set; }
        /// <summary>
        /// GetM2SegmentData does not assign this, so it stays null unless something else sets it.
        /// </summary>
        public string OfficialAirlineName { get; set; }
        public string TicketIndicator { get; set; }
        public string BaseFareCurrenyCode { get; set; }
        /// <summary>
        /// Amounts are kept as the trimmed text cut from the line, so any decimal point or sign is
        /// whatever the file holds.
        /// </summary>
        public string BaseFareAmount { get; set; }
        public string Tax1Amount { get; set; }
        public string Tax1Id { get; set; }
        public string Tax2Amount { get; set; }
        public string Tax2Id { get; set; }
        public string Tax3Amount { get; set; }
        public string Tax3Id { get; set; }
        public string TotalFareCurencyCode { get; set; }
        public string TotalFareAmount { get; set; }
        public string EquvalentFareCurencyCode { get; set; }
        public string EquvalentFareAmount { get; set; }
        public string CommisionPercent { get; set; }
        public string CommisionAmount { get; set; }
        public string ForeignStaffFlag { get; set; }
        public string TravelAgencyTax { get; set; }
        public string AgentSine { get; set; }
        public string AgentDutyCode { get; set; }
        public string TicketNumber { get; set; }
        public string FareCounter { get; set; }
    }

    public class M3Segment
    {
        public string DepartureDate { get; set; }
        public string DepartureCityCode { get; set; }
        public string DepartureCityName { get; set; }
        public string ArrivalCityCode { get; set; }
        public string ArrivalCityName { get; set; }
        public string FlightNumber { get; set; }
        public string ClassOfFlight { get; set; }
        public string DepartureTime { get; set; }
        public string ArrivalTime { get; set; }
        public string FlyingTime { get; set; }
        public string FlightArrivalDateChangeIndicator { get; set; }
        public string NumberOfStop { get; set; }
        public string DepartureTerminal { get; set; }
        public string CarrierCode { get; set; }
        public string ArrivalTerminal { get; set; }
        public string FlightDepartureYear { get; set; }
        public string MealServiceCode { get; set; }
        public string AirlinePnr { get; set; }
    }

    public class M6Segment
    {
        /// <summary>
        /// The first three characters after the last ROE on the matching M6 line; for example, 123
        /// from ROE123.45.
        /// </summary>
        public string RateOfExchange { get; set; }
    }

    public class M4Segment
    {
        public string ElectricTicketIndicator { get; set; }
        public string StopOverIndicator { get; set; }
        public string BaggageAllowence { get; set; }
        public string PassengerType { get; set; }
    }

    public class M9CustomerData
    {
        /// <summary>
        /// The trimmed text between the first CUST on the first M9 line and the next CUST, if any.
        /// </summary>
        public string CustomerCode { get; set; }
    }

    /// <summary>
    /// BaseFare and Tax come from slash-separated parts and are empty strings, not null, when the
    /// line has too few parts. The other three values are fixed-column cuts.
    /// </summary>
    public class M5SecondaryPassengerData
    {
        public string AirlineCode { get; set; }
        public string SegmentMarker { get; set; }
        public string TicketNo { get; set; }
        public string BaseFare { get; set; }
        public string Tax { get; set; }
    }
}
