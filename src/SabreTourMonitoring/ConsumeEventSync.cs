/*
 * Sends one file's parsed data to a web API, then moves the file to a success or error folder
 * depending on the result. IURData first refreshes the whitelist in the JSON config: UpdatePCC
 * fetches a list from the API and UpdatePCCJson writes it into the config file. It then
 * authenticates again, builds one IURMaster from the file and posts it only when its M0 locator is
 * in the whitelist. Every request goes through Authentication, which reads the same config file,
 * so the posting step sees the whitelist that was just written. Failures are reported back to the
 * API, and the file is moved to the error folder when that is possible.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO;
using SabreTourMonitoring.Model;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SabreTourMonitoring
{
    /// <summary>
    /// Disposal releases only the SafeFileHandle field. The HttpClients are created and disposed
    /// inside each method.
    /// </summary>
    class ConsumeEventSync : IDisposable
    {
        bool disposed = false;
        /// <summary>
        /// Wraps IntPtr.Zero with ownsHandle set to true. Disposing it is the only work done by the
        /// Dispose pattern below.
        /// </summary>
        SafeHandle handle = new SafeFileHandle(IntPtr.Zero, true);

        /// <summary>
        /// Nothing in the class dequeues, so the posting loop walks every item ever enqueued on
        /// this instance. ProcessFileAsync creates a fresh instance for each file.
        /// </summary>
        internal Queue<IURMaster> iurque = new Queue<IURMaster>();

        /// <summary>
        /// FilePath is the file that is read and relocated. Id is handed to every extractor.
        /// FileName names the file in the target folders and in failure reports.
        /// </summary>
        public async Task IURData(string FilePath, string Id, string FileName)
        {
            try
            {
                // An empty list, from a non-success status or a null Payload, leaves the whitelist
                // in the config unchanged. Only a non-empty list overwrites it.
                List<string> res = await UpdatePCC();
                if (res.Count > 0)
                {
                    await UpdatePCCJson(res);
                }

                // One client serves authentication, the post and the failure report.
                // Authentication sets its base address and timeout, so it must run before any
                // request is sent on it.
                using (var client = new HttpClient())
                {
                    (ConfigFileWatcher config, string tokenJson) = await Authentication(client);
                    bool IsAllowedPCC = false;
                    // Built by plain concatenation, so FolderToError needs a trailing separator.
                    // For example, "err/" and "a.iur" give "err/a.iur".
                    string errorDestinationFile = config.FolderToError + FileName;
                    try
                    {
                        var iurMainData = new IURMainDataFunction();

                        // Each extractor receives the same path and Id. An exception thrown during
                        // extraction lands in the inner catch, which reports the failure and moves
                        // the file.
                        var iurTotalData = new IURMaster { 
                            CompanyName = config.CompanyName??"",
                            CompanyBranch  = config.CompanyBranch??"",
                            TenentId = config.TenentId,
                            BranchId = config.BranchId,
                            TenentCode = config.TenentCode,
                            FileName = FileName,
                            SupplierCode = "1S",
                            URL = config.IPForAPI,
                            ApiConfigId = config.TenentApiConfig,
                            FreeForm = iurMainData.GetTicketingStaffName(FilePath, Id),
                            Identity = iurMainData.GetIurIdentity(FilePath, Id),
                            M0Segments = iurMainData.GetM0Data(FilePath, Id),
                            M1SegmentList = iurMainData.GetM1SegmentData(FilePath, Id),
                            M2SegmentList = iurMainData.GetM2SegmentData(FilePath, Id),
                            M3SegmentList = iurMainData.GetM3SegmentData(FilePath, Id),
                            M4Segments = iurMainData.GetM4SegmentData(FilePath, Id),
                            M6Segments = iurMainData.GetM6SegmentData(FilePath, Id),
                            M9Customer = iurMainData.GetCustomerCode(FilePath, Id),
                            M5Segments = iurMainData.GetM5SegmentData(FilePath, Id),
                        };

                        iurque.Enqueue(iurTotalData);

                        var destinationFile = config.FolderToMove + FileName;
                        var accessToken = JsonConvert.DeserializeObject<AccessTokenViewModel>(tokenJson);
                        // Clearing Accept drops the JSON Accept header that Authentication added,
                        // so the post is sent without it.
                        client.DefaultRequestHeaders.Accept.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken.access_token);
                        // A synchronous one-second block of the calling thread before anything is
                        // posted.
                        Thread.Sleep(1000);
                        foreach (var item in iurque) {
                            // A record whose locator is not whitelisted is deleted from disk. The
                            // method then returns without posting, reporting or moving anything.
                            IsAllowedPCC = config.WhitlistPCC.Contains(item.M0Segments.BookingAgentDutyLocator);
                            if (!IsAllowedPCC)
                            {
                                File.Delete(FilePath);
                                return;
                            }
                            // All three lists must be non-empty. Otherwise the exception below
                            // goes to the inner catch; it has no inner exception, so the
                            // suffix-copy branch handles it.
                            if (item.M2SegmentList.Count>0 && item.M3SegmentList.Count>0 && item.M1SegmentList.Count>0)
                            {
                                var response = await client.PostAsJsonAsync("Etpir/InsertSabreFileMonitoringInfo", item);
                                // The body is read before the status check so that the error
                                // branch can print it.
                                Task<string> jsonString = response.Content.ReadAsStringAsync();
                                jsonString.Wait();

                                if (response.IsSuccessStatusCode)
                                {
                                    Console.WriteLine(response.Headers.Location);
                                    Console.WriteLine(response);

                                    // If FolderToMove already holds that name, the file is copied
                                    // under a suffixed name and the source is deleted. For
                                    // example, a.iur becomes a_Duplicate_483920.iur, with the
                                    // suffix drawn from 100000 to 999998. If the suffixed name
                                    // also exists, the source stays where it is.
                                    if (File.Exists(destinationFile))
                                    {
                                        Random rnd = new Random();
                                        int randomNum = rnd.Next(100000, 999999);
                                        string destinationFileName = Path.Combine(Path.GetDirectoryName(destinationFile),
                                         Path.GetFileNameWithoutExtension(destinationFile) + "_Duplicate_" + randomNum +
                                         Path.GetExtension(destinationFile));
                                        if (!File.Exists(destinationFileName))
                                        {
                                            File.Copy(FilePath, destinationFileName);
                                            File.Delete(FilePath);
                                        }
                                    }
                                    else
                                    {
                                        // File.Move already removes the source. File.Delete does
                                        // not throw for a missing file, so the next line has
                                        // nothing to do.
                                        File.Move(FilePath, destinationFile);
                                        File.Delete(FilePath);
                                    }
                                }
                                else
                                {
                                    // On a non-success status, the response body is printed and
                                    // the file goes to the error folder, using the same suffix
                                    // scheme when the name is already taken.
                                    Console.WriteLine(jsonString.Result.Trim());
                                    if (!File.Exists(errorDestinationFile))
                                    {
                                        File.Move(FilePath, errorDestinationFile);
                                    }
                                    else
                                    {
                                        Random rnd = new Random();
                                        int randomNum = rnd.Next(100000, 999999);
                                        string destinationFileName = Path.Combine(Path.GetDirectoryName(errorDestinationFile),
                                         Path.GetFileNameWithoutExtension(errorDestinationFile) + "_Duplicate_" + randomNum +
                                         Path.GetExtension(errorDestinationFile));
                                        if (!File.Exists(destinationFileName))
                                        {
                                            File.Copy(FilePath, destinationFileName);
                                            File.Delete(FilePath);
                                        }
                                    }
                                }
                            }
                            else {
                                throw new Exception("IUR Doesn't have Proper Data");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Both branches report to MirMaster/InsertFailedMIRData with BranchId
                        // fixed at 1, leave the response unread, print the error and move the
                        // file. They differ only when an error file with that name already exists:
                        // this branch replaces it, and the other keeps it and writes a suffixed
                        // copy.
                        if (ex.InnerException != null) 
                        {
                            var item = new { FileName = FileName, ErrorFile = ex.InnerException.Message != null ? ex.InnerException.Message : ex.Message, BranchId = 1 };
                            var response = await client.PostAsJsonAsync("MirMaster/InsertFailedMIRData", item);


                            Console.WriteLine("Save Failed. Please Check your File Format with Sabre. FileName : " + FileName);
                            Console.WriteLine(ex.Message);
                            if (!File.Exists(errorDestinationFile))
                            {
                                File.Move(FilePath, errorDestinationFile);
                            }
                            else
                            {
                                // Removing the earlier error file lets the move succeed, because
                                // File.Move without overwrite throws when the target exists.
                                File.Delete(errorDestinationFile);
                                File.Move(FilePath, errorDestinationFile);
                            }
                        }
                        else {
                            var item = new { FileName = FileName, ErrorFile = ex.Message, BranchId = 1 };
                            var response = await client.PostAsJsonAsync("MirMaster/InsertFailedMIRData", item);
                            
                            Console.WriteLine("Save Failed. Please Check your File Format with Sabre. FileName : " + FileName);
                            Console.WriteLine(ex.Message);
                            if (!File.Exists(errorDestinationFile))
                            {
                                File.Move(FilePath, errorDestinationFile);
                            }
                            else
                            {
                                Random rnd = new Random();
                                int randomNum = rnd.Next(100000, 999999);
                                string destinationFileName = Path.Combine(Path.GetDirectoryName(errorDestinationFile),
                                 Path.GetFileNameWithoutExtension(errorDestinationFile) + "_Duplicate_" + randomNum +
                                 Path.GetExtension(errorDestinationFile));
                                if (!File.Exists(destinationFileName))
                                {
                                    File.Copy(FilePath, destinationFileName);
                                    File.Delete(FilePath);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the whitelist refresh or the first authentication throws, or when
                // the inner catch itself throws. It repeats the token request inline, posts the
                // error to IURMASTER/InsertIurData and leaves the file where it is. Exceptions
                // raised here propagate to the caller.
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromMinutes(15);

                    string json = string.Empty;
                    using (var r = new StreamReader("C:/FileWatcher/SabreWatcherTour.json"))
                    {
                        json = r.ReadToEnd();
                    }
                    var config = JsonConvert.DeserializeObject<ConfigFileWatcher>(json);
                    client.BaseAddress = new Uri(config.TokenPath??"");
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(
                        new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    var body = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("grant_type", "password"),
                        new KeyValuePair<string, string>("username", config.UserName??""),
                        new KeyValuePair<string, string>("password", config.Password??"")
                    };

                    var content = new FormUrlEncodedContent(body);

                    var tokenResponse = await client.PostAsync("token", content);

                    var tokenJson = await tokenResponse.Content.ReadAsStringAsync();
                    var accessToken = JsonConvert.DeserializeObject<AccessTokenViewModel>(tokenJson);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken.access_token);

                    // The inner exception's message is preferred when there is one.
                    var item = new { FileName = FileName, ErrorFile = ex.InnerException != null ? ex.InnerException.Message : ex.Message, BranchId = 1 };
                    var response = await client.PostAsJsonAsync("IURMASTER/InsertIurData", item);
                }
                Console.WriteLine("Save Failed. Please Check your File Format with Sabre. Filename : " + FileName);
            }
        }
        /// <summary>
        /// Authenticates on its own client, requests Etpir/Pcclist and returns the payload. A
        /// non-success status or a null Payload gives an empty list. Network errors throw to the
        /// caller.
        /// </summary>
        public async Task<List<string>> UpdatePCC()
        {
            List<string> PCCList = new List<string>();
            using (var client = new HttpClient())
            {
                var (config, tokenJson) = await Authentication(client);

                var accessToken = JsonConvert.DeserializeObject<AccessTokenViewModel>(tokenJson);
                client.DefaultRequestHeaders.Accept.Clear();
                // The token's access_token becomes the bearer header for the GET.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken.access_token);

                var response = await client.GetAsync("Etpir/Pcclist");

                Task<string> jsonString = response.Content.ReadAsStringAsync();
                jsonString.Wait();

                if (response.IsSuccessStatusCode)
                {
                    var result = JsonConvert.DeserializeObject<PccResponseModel>(jsonString.Result);
                    // Update PCC list
                    PCCList = result?.Payload ?? new List<string>();
                    return PCCList;
                }
                else
                {
                    return PCCList;
                }
            }
        }
        /// <summary>
        /// Rewrites only the WhitlistPCC key of the config file, keeps the other keys and reindents
        /// the whole file. It returns false if the folder or file is missing, or if reading,
        /// parsing or writing throws. IURData ignores the returned value.
        /// </summary>
        public async Task<bool> UpdatePCCJson(List<string> Pcclist)
        {
            string filePath = "C:/FileWatcher/SabreWatcherTour.json";
            string folderPath = Path.GetDirectoryName(filePath); // Get the directory path

            try
            {
                // Check if the directory exists
                if (!Directory.Exists(folderPath))
                {
                    Console.WriteLine("Directory does not exist.");
                    return false; // Indicate failure if the directory doesn't exist
                }

                // Check if the file exists
                if (!File.Exists(filePath))
                {
                    Console.WriteLine("JSON file does NOT exist.");
                    return false; // Indicate failure if the file doesn't exist
                }

                // Read the JSON file content
                string json;
                using (var r = new StreamReader(filePath))
                {
                    json = r.ReadToEnd();
                }

                // Parse the JSON object
                JObject jsonObj = JObject.Parse(json);

                // Update the Whitelist PCC array
                JArray pccArray = new JArray(Pcclist); // Convert List<string> to JArray
                // The array is replaced wholesale, and the JObject indexer adds the key if the
                // file lacked it.
                jsonObj["WhitlistPCC"] = pccArray; // Update the specific key

                // Write the updated JSON back to the file
                using (var w = new StreamWriter(filePath))
                {
                    w.Write(jsonObj.ToString(Formatting.Indented)); // Save formatted JSON
                }
                Console.WriteLine("PCC list updated successfully.");
                return true; // Return success
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating JSON: " + ex.Message);
                return false; // Return failure
            }
        }

        /// <summary>
        /// Reads the config, points the client at TokenPath and posts a password-grant form to
        /// "token". It returns the config together with the raw response body, without checking the
        /// status. The client must not have sent a request yet, because HttpClient rejects changes
        /// to Timeout and BaseAddress after the first request. A null TokenPath becomes an empty
        /// string, which the Uri constructor rejects.
        /// </summary>
        private static async Task<(ConfigFileWatcher config, string tokenJson)> Authentication(HttpClient client)
        {
            // Fifteen minutes applies to every request made on this client, including the later
            // posts.
            client.Timeout = TimeSpan.FromMinutes(15);

            string json = string.Empty;
            using (var r = new StreamReader("C:/FileWatcher/SabreWatcherTour.json"))
            {
                json = r.ReadToEnd();
            }

            var config = JsonConvert.DeserializeObject<ConfigFileWatcher>(json);
            client.BaseAddress = new Uri(config.TokenPath??"");
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

            var body = new List<KeyValuePair<string, string>>
                            {
                                new KeyValuePair<string, string>("grant_type", "password"),
                                new KeyValuePair<string, string>("username", config.UserName??""),
								new KeyValuePair<string, string>("password", config.Password??"")
                            };

            var content = new FormUrlEncodedContent(body);

            var tokenResponse = await client.PostAsync("token", content);

            var tokenJson = await tokenResponse.Content.ReadAsStringAsync();
            return (config, tokenJson);
        }

        /// <summary>
        /// Copies through streams into a destination created by File.Create, which truncates an
        /// existing file, then deletes the source once its stream is closed. Errors are only
        /// printed. Because the method is async void, a caller cannot await its completion.
        /// </summary>
        async void MoveFile(string sourceFile, string destinationFile)
        {
            try
            {
                using (FileStream sourceStream = File.Open(sourceFile, FileMode.Open))
                {
                    using (FileStream destinationStream = File.Create(destinationFile))
                    {
                        await sourceStream.CopyToAsync(destinationStream);
                        sourceStream.Close();
                        File.Delete(sourceFile);
                    }
                }
            }
            catch (IOException ioex)
            {
                Console.WriteLine("An IOException occured during move, " + ioex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An Exception occured during move, " + ex.Message);
            }
        }
        /// <summary>
        /// The "N" format gives 32 hexadecimal digits with no hyphens.
        /// </summary>
        public string generateID()
        {
            return Guid.NewGuid().ToString("N");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes a second Dispose call return without touching the handle again.
            if (disposed)
            {
                return;
            }

            // The handle is released only on the disposing path, the one Dispose() takes.
            if (disposing)
            {
                handle.Dispose();
            }

            disposed = true;
        }

        /// <summary>
        /// Makes a blocking TCP connect to the given host on port 44308 and returns true only when
        /// the connection is up. Any exception, including one from constructing the client, gives
        /// false. The argument is resolved as a host name, not as a URL with a scheme.
        /// </summary>
        internal static bool IsServerReachable(string url)
        {
            try
            {
                using (var tcpClient = new TcpClient())
                {
                    try
                    {
                        tcpClient.Connect(url, 44308);
                        if (tcpClient.Connected)
                        {
                            return true;
                        }
                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
