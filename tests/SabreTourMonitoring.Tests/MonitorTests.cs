using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SabreTourMonitoring.Tests
{
    public class MonitorTests
    {
        private static readonly string[] SamplePcc = { "X1Y2" };

        [Fact]
        public void NewIursAreCopiedPostedMovedAndRemembered()
        {
            using (var folder = new MonitorFolder(SamplePcc))
            {
                folder.DropIur("PNR1.iur");
                folder.DropIur("PNR2.iur");
                new FileInputMonitorSabre();

                MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Processed/PNR1.iur") && File.Exists("C:/FileWatcher/Processed/PNR2.iur"));
                var records = folder.Stored("InsertSabreFileMonitoringInfo");
                // The two files may be posted in either order, so names are sorted before
                // comparing.
                Assert.Equal(new[] { "PNR1.iur", "PNR2.iur" }, records.Select(r => (string)r["fileName"]).OrderBy(n => n));
                Assert.Equal("ABC123", (string)records[0].SelectToken("m0Segments.pnrNumber"));
                // passangerName is spelled as the monitor serializes it.
                Assert.Equal(new[] { "MR. JOHN SMITH", "MRS. JANE SMITH" }, records[0]["m1SegmentList"].Select(p => (string)p["passangerName"]));
                // The remembered time must equal the newest creation time among the files still in
                // the Sabre folder, which shows the originals stay there after copying.
                Assert.Equal(new DirectoryInfo("C:/FileWatcher/Sabre").GetFiles().Max(f => f.CreationTime), DateTime.Parse(File.ReadAllText("C:/FileWatcher/last_processed.txt")));
            }
        }

        [Fact]
        public void FileThatFailsIsTakenAgainAtTheNextStart()
        {
            using (var folder = new MonitorFolder(SamplePcc))
            {
                string tokenPath = (string)folder.Settings["TokenPath"];
                // Rewrites the settings file with only TokenPath changed, keeping every other
                // setting.
                void PointApiAt(string address) => File.WriteAllText("C:/FileWatcher/SabreWatcherTour.json", new JObject(folder.Settings) { ["TokenPath"] = address }.ToString());

                // The API is down while PNR1 is processed.
                PointApiAt("http://127.0.0.1:1/");
                folder.DropIur("PNR1.iur");
                new FileInputMonitorSabre();
                PointApiAt(tokenPath);

                // PNR2 is still held open by Sabre when it is copied; PNR3 comes after it.
                folder.DropIur("PNR2.iur");
                folder.DropIur("PNR3.iur");
                using (new FileStream("C:/FileWatcher/Sabre/PNR2.iur", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // With PNR2 locked, this second run cannot take PNR2; PNR3 lies after it.
                    new FileInputMonitorSabre();
                }
                // Third run: the API is reachable again and nothing is locked.
                new FileInputMonitorSabre();

                // No sorting here: the exact sequence proves that PNR1 and PNR2, which failed in
                // earlier runs, were each posted once, in order, followed by PNR3.
                Assert.Equal(new[] { "PNR1.iur", "PNR2.iur", "PNR3.iur" }, folder.Stored("InsertSabreFileMonitoringInfo").Select(r => (string)r["fileName"]));
            }
        }

        [Fact]
        public void WhitelistIsRefreshedFromTheApi()
        {
            using (var folder = new MonitorFolder(new[] { "X1Y2", "Q7R8" }))
            {
                folder.DropIur("PNR1.iur");
                new FileInputMonitorSabre();

                MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Processed/PNR1.iur"));
                // The settings file must now hold the API's list in place of the shipped
                // whitelist; WhitlistPCC is spelled as the settings key is.
                Assert.Equal(new[] { "X1Y2", "Q7R8" }, folder.Settings["WhitlistPCC"].Select(p => (string)p));
            }
        }

        [Fact]
        public void FileCreatedAfterStartIsPickedUpAtTheNextInterval()
        {
            // An interval of 1 makes the timer tick soon enough for PNR2 to be found within the
            // 90-second wait below.
            using (var folder = new MonitorFolder(SamplePcc, settings => settings["Interval"] = 1))
            {
                try
                {
                    folder.DropIur("PNR1.iur");
                    new FileInputMonitorSabre();
                    MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Processed/PNR1.iur"));

                    // PNR2 appears only after the constructor has run, so only a timer tick can
                    // pick it up.
                    folder.DropIur("PNR2.iur");
                    MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Processed/PNR2.iur"), 90);
                    Assert.Equal(new[] { "PNR1.iur", "PNR2.iur" }, folder.Stored("InsertSabreFileMonitoringInfo").Select(r => (string)r["fileName"]));
                }
                finally
                {
                    // The timer is static: stop it so that its ticks do not reach the other tests' folders.
                    ((Timer)typeof(FileInputMonitorSabre).GetField("checkTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Dispose();
                }
            }
        }

        [Fact]
        public void PccOutsideTheWhitelistIsDeletedUnposted()
        {
            // The API's list lacks X1Y2, the sample file's locator.
            using (var folder = new MonitorFolder(new[] { "ZZ99" }))
            {
                folder.DropIur("PNR1.iur");
                new FileInputMonitorSabre();

                // The copy disappearing is the only sign of completion, because the file goes to
                // neither Processed nor Error.
                MonitorFolder.WaitFor(() => !File.Exists("C:/FileWatcher/Copy/PNR1.iur"));
                Assert.Empty(folder.Stored("InsertSabreFileMonitoringInfo"));
                Assert.False(File.Exists("C:/FileWatcher/Processed/PNR1.iur") || File.Exists("C:/FileWatcher/Error/PNR1.iur"));
            }
        }

        [Fact]
        public void IncompleteIursAreReportedAndMovedToError()
        {
            using (var folder = new MonitorFolder(SamplePcc))
            {
                // SHORT keeps only the first five lines; NOM3 drops every M3 line.
                folder.DropIur("SHORT.iur", MonitorFolder.SampleLines.Take(5));
                new FileInputMonitorSabre();
                MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Error/SHORT.iur"));

                folder.DropIur("NOM3.iur", MonitorFolder.SampleLines.Where(l => !l.StartsWith("M3")));
                new FileInputMonitorSabre();
                MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Error/NOM3.iur"));

                // Both incomplete files are reported to InsertFailedMIRData in the order they were
                // processed, and neither reaches the normal insert.
                Assert.Equal(new[] { "SHORT.iur", "NOM3.iur" }, folder.Stored("InsertFailedMIRData").Select(r => (string)r["fileName"]));
                Assert.Empty(folder.Stored("InsertSabreFileMonitoringInfo"));
            }
        }

        [Fact]
        public void RefusedPostMovesTheFileToError()
        {
            using (var folder = new MonitorFolder(SamplePcc, settings =>
            {
                settings["Password"] = "wrong";
                settings["WhitlistPCC"] = new JArray("X1Y2");
            }))
            {
                folder.DropIur("PNR1.iur");
                new FileInputMonitorSabre();

                MonitorFolder.WaitFor(() => File.Exists("C:/FileWatcher/Error/PNR1.iur"));
                Assert.Empty(folder.Stored("InsertSabreFileMonitoringInfo"));
            }
        }

        [Fact]
        public void FileNameTakenInProcessedGetsADuplicateName()
        {
            using (var folder = new MonitorFolder(SamplePcc))
            {
                // A file already occupies the name in Processed before the monitor runs.
                File.WriteAllText("C:/FileWatcher/Processed/PNR1.iur", "earlier");
                folder.DropIur("PNR1.iur");
                new FileInputMonitorSabre();

                MonitorFolder.WaitFor(() => Directory.GetFiles("C:/FileWatcher/Processed").Length == 2);
                // The new file is renamed with _Duplicate_ and six digits, the earlier file keeps
                // its content, and the copy is still cleared.
                Assert.Matches(@"PNR1_Duplicate_\d{6}\.iur$", Directory.GetFiles("C:/FileWatcher/Processed").Single(f => !f.EndsWith("PNR1.iur")));
                Assert.Equal("earlier", File.ReadAllText("C:/FileWatcher/Processed/PNR1.iur"));
                Assert.False(File.Exists("C:/FileWatcher/Copy/PNR1.iur"));
            }
        }

        [Fact]
        public void FailureWithoutErrorFolderReachesTheLastResort()
        {
            using (var folder = new MonitorFolder(SamplePcc))
            {
                // Without an Error folder, moving the failed file there cannot succeed.
                Directory.Delete("C:/FileWatcher/Error");
                folder.DropIur("SHORT.iur", MonitorFolder.SampleLines.Take(5));
                new FileInputMonitorSabre();

                MonitorFolder.WaitFor(() => folder.Stored("InsertIurData").Any());
                Assert.Equal("SHORT.iur", (string)folder.Stored("InsertIurData").Single()["fileName"]);
            }
        }

        [Fact]
        public void EmptyFolderSettingIsRefused()
        {
            using (var folder = new MonitorFolder(SamplePcc, settings => settings["FolderToCopy"] = ""))
            {
                folder.DropIur("PNR1.iur");
                // Console output is captured only around the constructor and restored in finally,
                // so a throw cannot leave later tests writing into this buffer.
                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                try
                {
                    new FileInputMonitorSabre();
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Contains("Invalid folder paths in configuration.", output.ToString());
                // After the refusal the monitor has copied nothing and remembered no time.
                Assert.Empty(Directory.GetFiles("C:/FileWatcher/Copy"));
                Assert.False(File.Exists("C:/FileWatcher/last_processed.txt"));
            }
        }
    }
}
