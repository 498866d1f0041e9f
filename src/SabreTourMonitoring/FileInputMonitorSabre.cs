/*
 * Scans a source folder for files created after a saved timestamp, copies each one to a work
 * folder and passes the copy to ConsumeEventSync. The constructor loads the JSON config, processes
 * the backlog synchronously, then starts a timer that repeats the same scan every Interval
 * minutes. After each file, its creation time is written to a text file, so progress survives
 * restarts and the next scan starts after it. All settings are static and shared by every
 * instance.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Web.Script.Serialization;
using SabreTourMonitoring.Model;

namespace SabreTourMonitoring
{
    class FileInputMonitorSabre
    {
        private FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Read and advanced only by CheckForNewFiles, and kept in memory rather than in the
        /// timestamp file.
        /// </summary>
        private static DateTime lastProcessedFileDate = DateTime.MinValue;
        private static string lastProcessedTimePath = "C:/FileWatcher/last_processed.txt";
        /// <summary>
        /// Holding the timer in a static field keeps it reachable, so it keeps firing.
        /// </summary>
        private static Timer checkTimer;
        private static string folderToCopy;
        private static string folderToCopyForSabre;
        private static int intervalMinutes;
        private static ConfigFileWatcher config;

        public FileInputMonitorSabre()
        {
            try
            {
                LoadConfig();

                // Missing folder settings end setup early: no backlog pass runs and no timer
                // starts.
                if (string.IsNullOrEmpty(config.FolderToCopy) || string.IsNullOrEmpty(config.FolderToCopyForSabre))
                {
                    Console.WriteLine("Invalid folder paths in configuration.");
                    return;
                }

                folderToCopy = config.FolderToCopy;
                folderToCopyForSabre = config.FolderToCopyForSabre;
                // An Interval of zero or less falls back to 10 minutes.
                intervalMinutes = config.Interval > 0 ? config.Interval : 10;

                // Runs before the timer exists, so the backlog pass cannot overlap a tick. The
                // constructor blocks until every backlog file is done.
                InitialCopyExistingFiles();

                TimeSpan interval = TimeSpan.FromMinutes(intervalMinutes);
                // The first tick comes after one full interval. Timer callbacks are not
                // serialized, so a scan that runs longer than the interval can overlap the next
                // one.
                checkTimer = new Timer(async _ => await OnTimedEvent(), null, interval, interval);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Initialization error: " + ex.Message);
            }
        }
        /// <summary>
        /// The "o" round-trip format is read back by DateTime.TryParse in GetLastProcessedTime.
        /// </summary>
        private static void SaveLastProcessedTime(DateTime lastTime)
        {
            // Ensure the directory exists
            string directoryPath = Path.GetDirectoryName(lastProcessedTimePath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Ensure the file exists
            if (!File.Exists(lastProcessedTimePath))
            {
                using (File.Create(lastProcessedTimePath))
                {
                    // File created, now we can write to it
                }
            }

            // Write the last processed time to the file
            File.WriteAllText(lastProcessedTimePath, lastTime.ToString("o")); // Store in ISO 8601 format
        }
        private void InitialCopyExistingFiles()
        {
            string sourcePath = config.FolderToCopyForSabre;
            string destPath = config.FolderToCopy;
            var lastProcessedTime = GetLastProcessedTime();

            // Files are taken oldest first, so the saved time only moves forward. The comparison
            // is strict, so a file whose creation time equals the saved time is skipped.
            var newFiles = Directory.GetFiles(sourcePath)
                                    .Select(path => new FileInfo(path))
                                    .Where(f => f.CreationTime > lastProcessedTime)
                                    .OrderBy(f => f.CreationTime)
                                    .ToList();

            if (newFiles.Count > 0)
            {
                foreach (var fileInfo in newFiles)
                {
                    try
                    {
                        string destFile = Path.Combine(destPath, fileInfo.Name);
                        File.Copy(fileInfo.FullName, destFile, true);

                        Console.WriteLine($"[Initial Copy] Copied: {fileInfo.Name}");
                        // Blocks until the file is handled. A failure surfaces here, skips the
                        // timestamp save and stops the pass, leaving that file and any later ones
                        // for the timer.
                        ProcessFile(destFile, fileInfo.Name).Wait();

                        // Save last processed time
                        SaveLastProcessedTime(fileInfo.CreationTime);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[Initial Copy Error] " + ex.Message);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// A missing or unparsable file gives DateTime.MinValue, which makes every file in the
        /// folder count as new.
        /// </summary>
        private static DateTime GetLastProcessedTime()
        {
            if (File.Exists(lastProcessedTimePath))
            {
                string savedTime = File.ReadAllText(lastProcessedTimePath);
                if (DateTime.TryParse(savedTime, out DateTime lastTime))
                {
                    return lastTime;
                }
            }

            return DateTime.MinValue;
        }
        /// <summary>
        /// Same selection as the backlog pass. Any exception aborts the whole scan, and the
        /// remaining files wait for the next tick.
        /// </summary>
        private async Task OnTimedEvent()
        {
            try
            {
                var lastProcessedTime = GetLastProcessedTime();
                var newFiles = Directory.GetFiles(folderToCopyForSabre)
                                        .Select(path => new FileInfo(path)) // Convert path to FileInfo
                                        .Where(f => f.CreationTime > lastProcessedTime)
                                        .OrderBy(f => f.CreationTime)
                                        .ToList();

                if (!newFiles.Any())
                {
                    Console.WriteLine($"[{DateTime.Now}] No new files found. Waiting for next interval...");
                    return;
                }

                foreach (var fileInfo in newFiles)
                {
                    string destPath = Path.Combine(folderToCopy, fileInfo.Name);
                    File.Copy(fileInfo.FullName, destPath, true);
                    Console.WriteLine("[Timer Copy] Copied: " + fileInfo.Name);

                    // Process the copied file
                    await ProcessFile(destPath, fileInfo.Name);

                    // Update last processed time
                    SaveLastProcessedTime(fileInfo.CreationTime);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Timer Error] " + ex.Message);
            }
        }

        /// <summary>
        /// Picks files newer than the in-memory date, in directory order, processes each one and
        /// then sets the date to the newest creation time among them.
        /// </summary>
        private void CheckForNewFiles(object state)
        {
            try
            {
                var files = Directory.GetFiles(folderToCopyForSabre)
                                     .Where(f => File.GetCreationTime(f) > lastProcessedFileDate)
                                     .ToList();

                if (files.Count == 0)
                    return;

                foreach (var file in files)
                {
                    CopyAndProcessFile(file);
                }

                lastProcessedFileDate = files.Select(File.GetCreationTime).Max();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during file check: " + ex.Message);
            }
        }

        private void CopyAndProcessFile(string sourceFile)
        {
            try
            {
                string fileName = Path.GetFileName(sourceFile);
                string destinationPath = Path.Combine(folderToCopy, fileName);

                File.Copy(sourceFile, destinationPath, true);
                Console.WriteLine("Copied: " + fileName);

                // The returned task is not awaited, so errors after its first await do not reach
                // the handlers below.
                ProcessFile(destinationPath, fileName);
            }
            catch (IOException ex)
            {
                Console.WriteLine($"IO Error while copying {sourceFile}: {ex.Message}");
                Thread.Sleep(3000);
            }
            catch (Exception ex)
            {
                Console.WriteLine("General error copying file: " + ex.Message);
            }
        }
        public async Task ProcessFile(string filePath, string fileName)
        {
            await ProcessFileAsync(filePath, fileName);
        }

        /// <summary>
        /// Only .txt, .pnr, .sf and .iur files are sent, in any letter case. Any other extension
        /// leaves the copy in the work folder untouched. An IOException retries after 3 seconds
        /// with a new id and no limit on attempts; any other exception is printed and rethrown.
        /// </summary>
        private async Task ProcessFileAsync(string filePath, string fileName)
        {
            string fileExtension = Path.GetExtension(filePath).ToLower();

            while (true)
            {
                try
                {
                    // A new 11-character id is made on each attempt and passed to every extractor.
                    string id = new Identityhelper().GenerateId();

                    using (var objSync = new ConsumeEventSync())
                    {
                        if (fileExtension == ".txt" || fileExtension == ".pnr" || fileExtension == ".sf" || fileExtension == ".iur")
                        {
                            await objSync.IURData(filePath, id, fileName);
                        }

                        break; // Exit loop once processed
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(3000);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[ProcessFile Error] " + ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses JavaScriptSerializer and stores the result in the static config shared by all
        /// instances.
        /// </summary>
        private void LoadConfig()
        {
            using (var r = new StreamReader("C:/FileWatcher/SabreWatcherTour.json"))
            {
                string json = r.ReadToEnd();
                var jsSer = new JavaScriptSerializer();
                config = jsSer.Deserialize<ConfigFileWatcher>(json);
            }
        }
    }
}
