/*
 * Checks IURMainDataFunction against fixed input. Each segment getter is run on sample.iur and its
 * fields are compared one by one. M1 passenger names with title suffixes are checked for the name,
 * gender and salutation they give. The sample values are the same ones MonitorTests expect in the
 * posted record.
 */
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SabreTourMonitoring.Tests
{
    public class ParsingTests
    {
        private static readonly string SamplePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "sample.iur");

        [Fact]
        public void SampleIurParsesIntoTheRecord()
        {
            var parser = new IURMainDataFunction();

            var m0 = parser.GetM0Data(SamplePath, "id");
            Assert.Equal(("ABC123", "12345678", "X1Y2", "AG", "JDS"), (m0.PnrNumber, m0.IATANumber, m0.BookingAgentDutyLocator, m0.BookingAgentDutyCode, m0.BookingAgentSine));

            var passengers = parser.GetM1SegmentData(SamplePath, "id");
            Assert.Equal(new[] { "MR. JOHN SMITH", "MRS. JANE SMITH" }, passengers.Select(p => p.PassangerName));

            var fare = Assert.Single(parser.GetM2SegmentData(SamplePath, "id"));
            Assert.Equal(("500.00", "25.00", "YQ", "10.00", "5.00", "540.00", "EK", "1761234567"),
                (fare.BaseFareAmount, fare.Tax1Amount, fare.Tax1Id, fare.Tax2Amount, fare.Tax3Amount, fare.TotalFareAmount, fare.AirlineCode, fare.TicketNumber));

            var flight = Assert.Single(parser.GetM3SegmentData(SamplePath, "id"));
            Assert.Equal(("DAC", "DXB", "EK", "585", "15JAN", "1045A", "2027", "EKPNR01"),
                (flight.DepartureCityCode, flight.ArrivalCityCode, flight.CarrierCode, flight.FlightNumber, flight.DepartureDate, flight.DepartureTime, flight.FlightDepartureYear, flight.AirlinePnr));

            Assert.Equal("30K", Assert.Single(parser.GetM4SegmentData(SamplePath, "id")).BaggageAllowence);
            var m5 = Assert.Single(parser.GetM5SegmentData(SamplePath, "id"));
            Assert.Equal(("1761234567", "500.00", "40.00"), (m5.TicketNo, m5.BaseFare, m5.Tax));
            Assert.Equal("110", parser.GetM6SegmentData(SamplePath, "id").RateOfExchange);
            Assert.Equal("ACME01", parser.GetCustomerCode(SamplePath, "id").CustomerCode);
            Assert.Equal("WS/00627933", parser.GetTicketingStaffName(SamplePath, "id").TicketingStaffName);
        }

        [Fact]
        public void PassengerTitlesGiveSalutationAndGender()
        {
            string[] names = { "DOE/JANEMISS", "DOE/TOMMSTR", "DOE/ANNMS", "DOE/KIM", "DOE/BOBMR", "DOE/EVEMRS" };
            string path = Path.GetTempFileName();
            // Each M1 line is M101, then the name padded to 64 characters, then 01 padded to 30,
            // followed by bare M2 and M3 lines. For example, DOE/JANEMISS should give MISS. JANE
            // DOE with gender F. DOE/KIM has no title suffix, so it keeps its raw name with null
            // gender and salutation.
            File.WriteAllLines(path, names.Select(n => "M101" + n.PadRight(64) + "01".PadRight(30)).Concat(new[] { "M201", "M301" }));

            var passengers = new IURMainDataFunction().GetM1SegmentData(path, "id");
            // Deleted as soon as parsing returns, before any assertion can fail.
            File.Delete(path);

            Assert.Equal(new[]
            {
                ("MISS. JANE DOE", "F", "MISS"),
                ("MSTR. TOM DOE", "M", "MSTR"),
                ("MS. ANN DOE", "F", "MS"),
                ("DOE/KIM", null, null),
                ("MR. BOB DOE", "M", "MR"),
                ("MRS. EVE DOE", "F", "MRS"),
            }, passengers.Select(p => (p.PassangerName, p.Gender, p.Salutation)));
        }
    }
}
