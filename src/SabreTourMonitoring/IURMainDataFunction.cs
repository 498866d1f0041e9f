/*
 * Turns a line-oriented, fixed-width text file into the model objects held by IURMaster. Each
 * method except GetIurIdentity takes a path, collapses doubled backslashes, reads all lines with
 * File.ReadAllLines and keeps only the lines tagged for its record kind: a leading "AA", "M1" to
 * "M6" or "M9", or any line containing REF. It cuts values mostly at fixed zero-based character
 * offsets and trims them. The methods share no state and each rereads the file, so they can run in
 * any order against the same path. Every method from GetM2SegmentData down catches exceptions
 * raised while cutting a line, whereas GetM0Data and GetM1SegmentData let them leave the call.
 */
using Newtonsoft.Json;
using SabreTourMonitoring.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;

namespace SabreTourMonitoring
{
    /// <summary>
    /// The class has no fields, so one instance can serve any number of files; every call rebuilds
    /// the path and rereads the file.
    /// </summary>
    public class IURMainDataFunction
    {

        /// <summary>
        /// Builds the identity from Id alone; fullpath is not read and no file is opened.
        /// </summary>
        public Idenetity GetIurIdentity(string fullpath, string Id)
        {
            Idenetity obj = new Idenetity();
            obj.IdendityNumber = Id;
            return obj;
        }
        /// <summary>
        /// Fills one M0Segment from the "AA" line. Each matching line overwrites every field, so
        /// with several "AA" lines the last one wins, and with none the fields stay null. The line
        /// must be at least 98 characters long because the last cut is Substring(95, 3); a shorter
        /// line raises ArgumentOutOfRangeException, which leaves the method. NumberOfPax is never
        /// set here and stays 0.
        /// </summary>
        public M0Segment GetM0Data(string fullpath, string Id)
        {
            M0Segment m0Segment = new M0Segment();
            string path = fullpath.Replace(@"\\", @"\");

            // Opening the reader first makes a missing or unreadable path fail here, before the
            // lines are read.
            using (StreamReader sr = new StreamReader(path))
            {
                var lines = File.ReadAllLines(path);
                // Guards the whole file, not the AA line: a file of five or fewer lines is
                // rejected with a plain Exception before any field is parsed, while six or more
                // lines pass even when no "AA" line exists.
                if (lines.Count() < 6)
                {
                    throw new Exception("File don't have proper data");
                }

                foreach (string str in lines)
                {
                    if (str.StartsWith("AA"))
                    {
                        // Offsets are zero-based, so Substring(14, 1) is the fifteenth character.
                        // IURCreationDate below takes characters 2 to 6 and PnrNumber characters
                        // 53 to 60.
                        m0Segment.TransectionType = str.Substring(14, 1).Trim();
                        m0Segment.IATANumber = str.Substring(43, 10).Trim();
                        m0Segment.IURCreationDate = str.Substring(2, 5).Trim();
                        m0Segment.PnrNumber = str.Substring(53, 8).Trim();
                        m0Segment.BookingAgentDutyLocator = str.Substring(88, 5).Trim();

                        m0Segment.BookingAgentDutyCode = str.Substring(93, 2).Trim();
                        m0Segment.BookingAgentSine = str.Substring(95, 3).Trim();
                    }
                }

                return m0Segment;
            }
        }

        /// <summary>
        /// Produces one M1Segment per "M1" line. The name field is expected as LAST/FIRST followed
        /// by a title, and the title found decides Gender and how PassangerName, Salutation,
        /// FirstName and LastName are built. An index loop is used because each entry also reads
        /// the line two below its "M1" line. There is no try/catch, so any cut that runs past a
        /// line's end ends the whole call and no partial list is returned.
        /// </summary>
        public List<M1Segment> GetM1SegmentData(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"\");
            List<M1Segment> m1SegmentDatas = new List<M1Segment>();

            using (StreamReader sr = new StreamReader(path))
            {
                String[] lineList = File.ReadAllLines(path);

                for (int r = 0; r < lineList.Length; r++)
                {
                    string str = lineList[r];

                    if (str.StartsWith("M1"))
                    {
                        M1Segment m1SegmentData = new M1Segment();
                        // Takes 64 characters from offset 4, so an M1 line must be at least 68
                        // characters long, and at least 98 for PassengerManNumber below.
                        string FullName = str.Substring(4, 64).Trim();

                        // The checks run in the order MRS, MISS, MR, MSTR, MS, and each uses
                        // Contains, so the first title found anywhere in the name wins. A name
                        // containing MRS never reaches the MR branch, and the MSTR and MS branches
                        // are reached only when MRS, MISS and MR are all absent.
                        if (FullName.Contains("MRS"))
                        {
                            // ? MRS / someone /someone
                            string checkfullname = FullName.Substring(FullName.Length - 3, 3);
                            // Handles a name that ends in MRS. Example: SMITH/JANEMRS gives m = 5,
                            // mrsfirstname JANEMRS, firstName JANE, lastName SMITH and
                            // PassangerName "MRS. JANE SMITH".
                            if (checkfullname == "MRS")
                            {
                                // IndexOf returns -1 when the name has no slash, and
                                // FullName.Substring(0, -1) below then throws, ending the whole
                                // call.
                                int m = FullName.IndexOf("/");
                                string mrsfirstname = FullName.Substring(m + 1, FullName.Length - (m + 1));
                                string firstName = mrsfirstname.Substring(0, mrsfirstname.Length - 3);
                                string lastName = FullName.Substring(0, m);
                                // A first name starting with MST, such as MSTJOHN, yields "MRS.
                                // MST JOHN SMITH", and only PassangerName is set in that case. If
                                // MST occurs after the first three letters, no name field is set
                                // at all.
                                if (firstName.Contains("MST"))
                                {
                                    var t = firstName.Substring(0, 3);
                                    if (t == "MST")
                                    {
                                        var tf = firstName.Substring(3, firstName.Length - 3);
                                        m1SegmentData.PassangerName = checkfullname + ". " + t + " " + tf + " " + lastName;
                                    }
                                }
                                else
                                {
                                    m1SegmentData.PassangerName = checkfullname + ". " + firstName + " " + lastName;
                                    m1SegmentData.Salutation = checkfullname;
                                    m1SegmentData.FirstName = firstName;
                                    m1SegmentData.LastName = lastName;
                                }

                                // Gender is F for every name ending in MRS, whichever inner branch
                                // ran.
                                m1SegmentData.Gender = "F";
                            }
                            else
                            {
                                // Handles a name where MRS occurs somewhere other than the end.
                                // IndexOf already found it there, so the check below always holds.
                                int m = FullName.IndexOf("MRS");
                                string checkMrsWithLastname = FullName.Substring(m, 3);
                                if (checkMrsWithLastname == "MRS")
                                {
                                    int n = FullName.IndexOf("/");
                                    // Everything after the slash, title included, becomes
                                    // mrsfirstname. Example: SMITH/MRSJANE gives mrsfirstname
                                    // MRSJANE, tf JANE and PassangerName "MRS.JANE SMITH", with no
                                    // space after the dot in this branch.
                                    string mrsfirstname = FullName.Substring(n + 1, FullName.Length - (n + 1));
                                    string lastName = FullName.Substring(0, n);

                                    // The MST test runs first, so a first part containing MST is
                                    // never examined for MRS. When neither prefix starts the first
                                    // part, only Gender is set.
                                    if (mrsfirstname.Contains("MST"))
                                    {
                                        var t = mrsfirstname.Substring(0, 3);
                                        if (t == "MST")
                                        {
                                            var tf = mrsfirstname.Substring(3, mrsfirstname.Length - 3);
                                            m1SegmentData.PassangerName = checkfullname + ". " + t + " " + tf + " " + lastName;

                                            m1SegmentData.Salutation = checkfullname;
                                            m1SegmentData.FirstName = mrsfirstname;
                                            m1SegmentData.LastName = lastName;
                                        }
                                    }
                                    else if (mrsfirstname.Contains("MRS"))
                                    {
                                        var t = mrsfirstname.Substring(0, 3);
                                        if (t == "MRS")
                                        {
                                            var tf = mrsfirstname.Substring(3, mrsfirstname.Length - 3);
                                            m1SegmentData.PassangerName = checkMrsWithLastname + "." + tf + " " + lastName;
                                            m1SegmentData.Salutation = checkfullname;
                                            m1SegmentData.FirstName = mrsfirstname;
                                            m1SegmentData.LastName = lastName;
                                        }
                                    }
                                    // Set for every name that reached this else branch, since the
                                    // check above always holds.
                                    m1SegmentData.Gender = "F";

                                }
                            }


                        }
                        else if (FullName.Contains("MISS"))
                        {
                            // Handles a name that ends in MISS. Example: DOE/ANNMISS gives
                            // firstName ANN, lastName DOE and PassangerName "MISS. ANN DOE". A
                            // name holding MISS elsewhere sets neither a name field nor Gender.
                            string MissCheck = FullName.Substring(FullName.Length - 4, 4);
                            if (MissCheck == "MISS")
                            {
                                int n = FullName.IndexOf("/");
                                string missfirstname = FullName.Substring(n + 1, FullName.Length - (n + 1));
                                string firstName = missfirstname.Substring(0, missfirstname.Length - 4);
                                string lastName = FullName.Substring(0, n);
                                if (firstName.Contains("MST"))
                                {
                                    var t = firstName.Substring(0, 3);
                                    if (t == "MST")
                                    {
                                        var tf = firstName.Substring(3, firstName.Length - 3);
                                        m1SegmentData.PassangerName = MissCheck + ". " + t + " " + tf + " " + lastName;
                                        m1SegmentData.Salutation = MissCheck;
                                        m1SegmentData.FirstName = firstName;

                                        m1SegmentData.LastName = lastName;
                                    }
                                }
                                else
                                {
                                    m1SegmentData.PassangerName = MissCheck + ". " + firstName + " " + lastName;
                                    m1SegmentData.Salutation = MissCheck;
                                    m1SegmentData.FirstName = firstName;
                                    m1SegmentData.LastName = lastName;
                                }
                                m1SegmentData.Gender = "F";

                            }
                        }
                        else if (FullName.Contains("MR"))
                        {
                            // Handles a name that ends in MR. Example: SMITH/JOHNMR gives "MR.
                            // JOHN SMITH". With an MD prefix, SMITH/MDALIMR gives firstName MDALI
                            // and PassangerName "MR. MD ALI SMITH".
                            string MrCheck = FullName.Substring(FullName.Length - 2, 2);
                            if (MrCheck == "MR")
                            {
                                int n = FullName.IndexOf("/");
                                string mrfirstname = FullName.Substring(n + 1, FullName.Length - (n + 1));
                                string firstName = mrfirstname.Substring(0, mrfirstname.Length - 2);
                                string lastName = FullName.Substring(0, n);
                                if (firstName.Contains("MD"))
                                {
                                    var t = firstName.Substring(0, 2);
                                    if (t == "MD")
                                    {
                                        var tf = firstName.Substring(2, firstName.Length - 2);
                                        m1SegmentData.PassangerName = MrCheck + ". " + t + " " + tf + " " + lastName;
                                        m1SegmentData.Salutation = MrCheck;
                                        m1SegmentData.FirstName = firstName;
                                        m1SegmentData.LastName = lastName;
                                    }
                                }
                                else
                                {
                                    m1SegmentData.PassangerName = MrCheck + ". " + firstName + " " + lastName;
                                    m1SegmentData.Salutation = MrCheck;
                                    m1SegmentData.FirstName = firstName;
                                    m1SegmentData.LastName = lastName;


                                }
                            }
                            // This line is outside the suffix check, so any name containing MR
                            // gets M, even when MR is not at the end and no name field was filled.
                            m1SegmentData.Gender = "M";
                        }
                        else if (FullName.Contains("MSTR"))
                        {
                            // Handles a name that ends in MSTR; for example, KHAN/ARIFMSTR gives
                            // "MSTR. ARIF KHAN". The MD prefix test here compares three characters
                            // with "MD " including a space, so tf skips those three characters.
                            string MstrCheck = FullName.Substring(FullName.Length - 4, 4);
                            if (MstrCheck == "MSTR")
                            {
                                int n = FullName.IndexOf("/");
                                string mstrfirstname = FullName.Substring(n + 1, FullName.Length - (n + 1));
                                string firstName = mstrfirstname.Substring(0, mstrfirstname.Length - 4);
                                string lastName = FullName.Substring(0, n);
                                if (firstName.Contains("MD"))
                                {
                                    var t = firstName.Substring(0, 3);
                                    if (t == "MD ")
                                    {
                                        var tf = firstName.Substring(3, firstName.Length - 3);
                                        m1SegmentData.PassangerName = MstrCheck + ". " + t + " " + tf + " " + lastName;
                                        m1SegmentData.Salutation = MstrCheck;
                                        m1SegmentData.FirstName = firstName;
                                        m1SegmentData.LastName = lastName;
                                    }
                                }
                                else
                                {
                                    m1SegmentData.PassangerName = MstrCheck + ". " + firstName + " " + lastName;
                                    m1SegmentData.Salutation = MstrCheck;
                                    m1SegmentData.FirstName = firstName;
                                    m1SegmentData.LastName = lastName;


                                }
                            }
                            // As in the MR branch, M is set whether or not MSTR ends the name.
                            m1SegmentData.Gender = "M";
                        }
                        else if (FullName.Contains("MS"))
                        {
                            // Reached only when none of MRS, MISS, MR or MSTR occurs. Example:
                            // ROY/PRIYAMS gives "MS. PRIYA ROY". Gender F is set afterwards even
                            // when MS is not the suffix.
                            string MsCheck = FullName.Substring(FullName.Length - 2, 2);
                            if (MsCheck == "MS")
                            {
                                int n = FullName.IndexOf("/");
                                string msfirstname = FullName.Substring(n + 1, FullName.Length - (n + 1));
                                string firstName = msfirstname.Substring(0, msfirstname.Length - 2);
                                string lastName = FullName.Substring(0, n);
                                if (firstName.Contains("MST"))
                                {
                                    var t = firstName.Substring(0, 3);
                                    if (t == "MST")
                                    {
                                        var tf = firstName.Substring(3, firstName.Length - 3);
                                        m1SegmentData.PassangerName = MsCheck + ". " + t + " " + tf + " " + lastName;
                                        m1SegmentData.Salutation = MsCheck;
                                        m1SegmentData.FirstName = firstName;
                                        m1SegmentData.LastName = lastName;
                                    }
                                }
                                else
                                {
                                    m1SegmentData.PassangerName = MsCheck + ". " + firstName + " " + lastName;
                                    m1SegmentData.Salutation = MsCheck;
                                    m1SegmentData.FirstName = firstName;
                                    m1SegmentData.LastName = lastName;


                                }
                            }
                            m1SegmentData.Gender = "F";
                        }
                        else
                        {
                            // The entry was created on this pass, so PassangerName is always null
                            // here and the whole name is copied unchanged. Gender, Salutation,
                            // FirstName and LastName stay null.
                            if (m1SegmentData.PassangerName == null)
                            {
                                m1SegmentData.PassangerName = FullName;
                            }
                        }

                        // Takes columns 68 to 97 of the same M1 line, which therefore must be at
                        // least 98 characters long.
                        m1SegmentData.PassengerManNumber = lineList[r].Substring(68, 30).Trim();
                        // Looks two lines past the M1 line. A line holding exactly one space
                        // leaves FareSegmentMarker null; any other line gives its first two
                        // characters. The file needs two more lines after every M1 line, and that
                        // line needs at least two characters, otherwise an exception ends the
                        // call.
                        if (lineList[r + 2] != " ")
                        {
                            m1SegmentData.FareSegmentMarker = lineList[r + 2].Substring(0, 2).Trim();
                        }

                        m1SegmentDatas.Add(m1SegmentData);
                    }
                }
            }
            return m1SegmentDatas;
        }

        /// <summary>
        /// Produces one M2Segment per "M2" line, with every value a trimmed fixed-column cut. The
        /// farthest cut ends at character 242, so a line shorter than 243 characters throws inside
        /// the try. Because Add comes last, that line adds nothing rather than a half-filled entry.
        /// OfficialAirlineName is not set here.
        /// </summary>
        public List<M2Segment> GetM2SegmentData(string fullpath, string Id)
        {

            string path = fullpath.Replace(@"\\", @"\");
            List<M2Segment> m2SegmentDatas = new List<M2Segment>();

            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M2"))
                    {
                        // The try covers a single line, so one short or malformed M2 line is
                        // skipped and the scan goes on with the next.
                        try
                        {
                            M2Segment m2SegmentData = new M2Segment();
                            // FareCounter is characters 2 and 3, right after the tag, and
                            // PassangerType is characters 4 to 6. Some columns, such as 19 and 45,
                            // are not read at all.
                            m2SegmentData.FareCounter = str.Substring(2, 2).Trim();
                            m2SegmentData.PassangerType = str.Substring(4, 3).Trim();
                            m2SegmentData.TCNNumber = str.Substring(7, 11).Trim();
                            m2SegmentData.IntOrDomIndicator = str.Substring(18, 1).Trim();
                            m2SegmentData.TicketIndicator = str.Substring(20, 1).Trim();
                            m2SegmentData.BaseFareCurrenyCode = str.Substring(34, 3).Trim();
                            m2SegmentData.BaseFareAmount = str.Substring(37, 8).Trim();
                            m2SegmentData.Tax1Amount = str.Substring(46, 7).Trim();
                            m2SegmentData.Tax1Id = str.Substring(53, 2).Trim();

                            m2SegmentData.Tax2Amount = str.Substring(56, 7).Trim();
                            m2SegmentData.Tax2Id = str.Substring(63, 2).Trim();

                            m2SegmentData.Tax3Amount = str.Substring(66, 7).Trim();
                            m2SegmentData.Tax3Id = str.Substring(73, 2).Trim();

                            m2SegmentData.TotalFareCurencyCode = str.Substring(76, 3).Trim();
                            m2SegmentData.TotalFareAmount = str.Substring(79, 8).Trim();
                            m2SegmentData.EquvalentFareCurencyCode = str.Substring(116, 3).Trim();
                            m2SegmentData.EquvalentFareAmount = str.Substring(119, 8).Trim();
                            m2SegmentData.CommisionPercent = str.Substring(127, 8).Trim();
                            m2SegmentData.CommisionAmount = str.Substring(136, 8).Trim();
                            m2SegmentData.ForeignStaffFlag = str.Substring(155, 1).Trim();
                            m2SegmentData.TravelAgencyTax = str.Substring(156, 8).Trim();
                            // In the line, AgentSine (193 to 195) follows AgentDutyCode (191 to
                            // 192), though it is read first; the order of reads has no effect.
                            m2SegmentData.AgentSine = str.Substring(193, 3).Trim();
                            m2SegmentData.AgentDutyCode = str.Substring(191, 2).Trim();
                            m2SegmentData.AirlineCode = str.Substring(231, 2).Trim();
                            m2SegmentData.TicketNumber = str.Substring(233, 10).Trim();
                            m2SegmentDatas.Add(m2SegmentData);

                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                return m2SegmentDatas;
            }

        }
        /// <summary>
        /// Produces one M3Segment per "M3" line and skips failing lines the same way as the M2
        /// reader. The last cut, AirlinePnr at Substring(239, 8), needs lines of at least 247
        /// characters. CarrierCode (58 to 59) lies between ArrivalCityName and FlightNumber in the
        /// line, even though it is read near the end.
        /// </summary>
        public List<M3Segment> GetM3SegmentData(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"\");
            List<M3Segment> m3SegmentDatas = new List<M3Segment>();

            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M3"))
                    {
                        try
                        {
                            M3Segment m3SegmentData = new M3Segment();
                            m3SegmentData.DepartureDate = str.Substring(9, 5).Trim();
                            m3SegmentData.DepartureCityCode = str.Substring(18, 3).Trim();
                            m3SegmentData.DepartureCityName = str.Substring(21, 17).Trim();
                            m3SegmentData.ArrivalCityCode = str.Substring(38, 3).Trim();
                            m3SegmentData.ArrivalCityName = str.Substring(41, 17).Trim();
                            m3SegmentData.FlightNumber = str.Substring(60, 5).Trim();
                            m3SegmentData.ClassOfFlight = str.Substring(65, 2).Trim();
                            m3SegmentData.DepartureTime = str.Substring(67, 5).Trim();
                            m3SegmentData.ArrivalTime = str.Substring(72, 5).Trim();
                            m3SegmentData.FlyingTime = str.Substring(77, 8).Trim();
                            m3SegmentData.FlightArrivalDateChangeIndicator = str.Substring(90, 1).Trim();
                            m3SegmentData.NumberOfStop = str.Substring(91, 1).Trim();
                            m3SegmentData.DepartureTerminal = str.Substring(129, 26).Trim();
                            m3SegmentData.ArrivalTerminal = str.Substring(159, 26).Trim();
                            m3SegmentData.FlightDepartureYear = str.Substring(235, 4).Trim();
                            m3SegmentData.CarrierCode = str.Substring(58, 2).Trim();
                            m3SegmentData.AirlinePnr = str.Substring(239, 8).Trim();
                            m3SegmentData.MealServiceCode = str.Substring(85, 4).Trim();
                            m3SegmentDatas.Add(m3SegmentData);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                return m3SegmentDatas;
            }
        }
        /// <summary>
        /// Scans the "M6" lines that contain ROE and returns as soon as one yields a value. If none
        /// does, an empty M6Segment with RateOfExchange null comes back.
        /// </summary>
        public M6Segment GetM6SegmentData(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"\");

            M6Segment m6SegmentData = new M6Segment();
            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M6"))
                    {
                        try
                        {
                            // This is a plain substring test, because "ROE" holds no regex
                            // metacharacters.
                            if (Regex.IsMatch(str, "ROE"))
                            {
                                // The greedy .* removes everything up to and including the last
                                // ROE on the line. Example: a line ending in ROE123.45 leaves
                                // 123.45, and its first three characters, 123, are kept.
                                string input = Regex.Replace(str, ".*ROE", "");
                                // If fewer than three characters follow ROE, Substring throws, and
                                // the catch lets the scan try later M6 lines.
                                m6SegmentData.RateOfExchange = input.Substring(0, 3).Trim();
                                return m6SegmentData;
                            }

                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                return m6SegmentData;
            }
        }
        /// <summary>
        /// Produces one M4Segment per "M4" line. The farthest cut is character 47, so the catch
        /// skips lines under 48 characters. Fields are read out of column order, which does not
        /// matter.
        /// </summary>
        public List<M4Segment> GetM4SegmentData(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"\");
            List<M4Segment> m4SegmentDatas = new List<M4Segment>();

            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M4"))
                    {
                        try
                        {
                            M4Segment m4SegmentData = new M4Segment();
                            m4SegmentData.StopOverIndicator = str.Substring(7, 1).Trim();
                            m4SegmentData.ElectricTicketIndicator = str.Substring(47, 1).Trim();
                            m4SegmentData.BaggageAllowence = str.Substring(21, 3).Trim();
                            m4SegmentData.PassengerType = str.Substring(4, 3).Trim();
                            m4SegmentDatas.Add(m4SegmentData);
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                return m4SegmentDatas;
            }
        }

        /// <summary>
        /// Unlike the other readers, this one turns pairs of backslashes into forward slashes, so
        /// C:\\in\\a.txt becomes C:/in/a.txt. The scan stops at the first line containing REF
        /// anywhere. Earlier lines containing "* WS" set TicketingStaffName to WS, which that REF
        /// line can overwrite. Without a REF line, the result keeps whatever the WS lines set, or
        /// null fields.
        /// </summary>
        public FreeForm GetTicketingStaffName(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"/");

            string value = "";
            FreeForm obj = new FreeForm();
            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    //REF WS/00627933
                    if (str.Contains("REF"))
                    {
                        try
                        {
                            // The greedy pattern removes everything through the last "REF "
                            // including its space. Example: X REF AB CD leaves AB CD, which splits
                            // into AB as TicketingStaffName and CD as CustomerMasterCode. A single
                            // token leaves CustomerMasterCode empty, and so do two consecutive
                            // spaces, because they yield an empty token. If REF is not followed by
                            // a space, nothing is removed and the whole line is split.
                            value = Regex.Replace(str, ".*REF ", "");
                            if (value != "")
                            {
                                string[] strValues = value.Split(' ');

                                obj.TicketingStaffName = strValues[0].Trim();
                                obj.CustomerMasterCode = strValues.Length > 1 ? strValues[1].Trim() : "";
                            }

                            // Returns on the first REF line even when nothing followed REF, so
                            // later lines are never examined.
                            return obj;
                        }
                        catch (Exception e)
                        {

                        }
                    }
                    else if (str.Contains("* WS"))
                    {
                        // This is only a fallback value. The REF test runs first on each line, so
                        // a line holding both REF and "* WS" takes the REF path.
                        obj.TicketingStaffName = "WS";
                    }
                }

                return obj;
            }
        }
        /// <summary>
        /// Only the first "M9" line is ever examined, because the method returns either way. It
        /// returns the text after CUST or, if that line lacks CUST, a fresh empty object from the
        /// catch. A file with no M9 line gives CustomerCode null.
        /// </summary>
        public M9CustomerData GetCustomerCode(string fullpath, string Id)
        {
            string path = fullpath.Replace(@"\\", @"/");
            string value = "";
            M9CustomerData obj = new M9CustomerData();
            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M9"))
                    {
                        try
                        {
                            // Taking element 1 of the split on CUST keeps the text between the
                            // first CUST and the next one, if any. Example: M9 CUST AB12 gives "
                            // AB12", trimmed to AB12. Without CUST, Split returns one element and
                            // index 1 throws IndexOutOfRangeException.
                            value = str.Split(new[] { "CUST" }, StringSplitOptions.None)[1];
                            // If CUST ends the line, element 1 is empty and CustomerCode stays
                            // null, but the method still returns here.
                            if (value != "")
                            {
                                obj.CustomerCode = value.Trim();
                            }

                            return obj;
                        }
                        catch (Exception e)
                        {
                            return new M9CustomerData();
                        }
                    }
                }

                return obj;
            }
        }
        /// <summary>
        /// Produces one entry per "M5" line, using two parsing styles. Marker, airline code and
        /// ticket number come from fixed columns 2 to 3, 8 to 9 and 11 to 20. BaseFare and Tax are
        /// the third and fourth slash-separated parts: slash parts A, B, 1200, 85 give BaseFare
        /// 1200 and Tax 85. With fewer than four parts, the missing values become empty strings.
        /// Lines shorter than 21 characters throw and are skipped by the catch.
        /// </summary>
        public List<M5SecondaryPassengerData> GetM5SegmentData(string fullpath, string Id)
        {

            string path = fullpath.Replace(@"\\", @"\");
            List<M5SecondaryPassengerData> m5SegmentDatas = new List<M5SecondaryPassengerData>();

            using (StreamReader sr = new StreamReader(path))
            {

                var lines = File.ReadAllLines(path);
                foreach (string str in lines)
                {
                    if (str.StartsWith("M5"))
                    {
                        try
                        {
                            M5SecondaryPassengerData m5SegmentData = new M5SecondaryPassengerData();
                            var value = str.Split('/');
                            m5SegmentData.SegmentMarker = str.Substring(2, 2).Trim();
                            m5SegmentData.AirlineCode = str.Substring(8, 2).Trim();
                            m5SegmentData.TicketNo = str.Substring(11, 10).Trim();
                            m5SegmentData.BaseFare = value.Length >= 3 ? value[2].Trim() : "";
                            m5SegmentData.Tax = value.Length >= 4 ? value[3].Trim() : "";
                            m5SegmentDatas.Add(m5SegmentData);

                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                return m5SegmentDatas;
            }
        }
    }

}
