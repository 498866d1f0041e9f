using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EtpirApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SabreTourMonitoring.Tests
{
    // A temporary working folder holding C:/FileWatcher with the shipped settings, pointed at an
    // in-process Etpir stand-in on a free loopback port; it is the working folder while it lives.
    internal sealed class MonitorFolder : IDisposable
    {
        public static readonly string[] SampleLines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.iur"));

        private readonly string root = Path.Combine(Path.GetTempPath(), "sabre-monitor-" + Guid.NewGuid().ToString("N"));
        private readonly string previousDirectory = Environment.CurrentDirectory;
        private readonly EtpirStandIn api;

        public MonitorFolder(string[] apiPccList, Action<JObject> editSettings = null)
        {
            foreach (var folder in new[] { "Sabre", "Copy", "Processed", "Error" })
            {
                Directory.CreateDirectory(Path.Combine(root, "C:/FileWatcher", folder));
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();

            var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SabreWatcherTour.json")));
            api = new EtpirStandIn(address, (string)settings["UserName"], (string)settings["Password"], apiPccList, Path.Combine(root, "api"));
            settings["TokenPath"] = address;
            settings["Interval"] = 60;
            editSettings?.Invoke(settings);
            File.WriteAllText(Path.Combine(root, "C:/FileWatcher/SabreWatcherTour.json"), settings.ToString());

            api.Start();
            Environment.CurrentDirectory = root;
        }

        /// <summary>
        /// Read from disk on each access, so it shows values the monitor has written back, such as
        /// a refreshed whitelist.
        /// </summary>
        public JObject Settings => JObject.Parse(File.ReadAllText("C:/FileWatcher/SabreWatcherTour.json"));

        public void DropIur(string fileName, IEnumerable<string> lines = null)
        {
            File.WriteAllLines("C:/FileWatcher/Sabre/" + fileName, lines ?? SampleLines);
        }

        public List<JObject> Stored(string endpoint)
        {
            string path = Path.Combine(root, "api", endpoint + ".jsonl");
            // An endpoint that was never posted to has no file and gives an empty list.
            return File.Exists(path) ? File.ReadAllLines(path).Select(JObject.Parse).ToList() : new List<JObject>();
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 200 ms and fails through the assertion once the time limit passes
            // without success.
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out waiting for the monitor");
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            // Restored before the delete so the root is no longer the working folder; a failed
            // delete is ignored rather than failing the test.
            Environment.CurrentDirectory = previousDirectory;
            api.Stop();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
