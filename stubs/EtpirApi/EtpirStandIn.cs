// Stand-in for the travel agency's back-office Web API ("Etpir"), which can't be had here.
// It serves only the endpoints that SabreTourMonitoring's ConsumeEventSync calls: the token login,
// the PCC list, the IUR record post and the two failure reports. Each stored request body is one
// JSON line appended to <endpoint>.jsonl in the data folder. Not the real API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EtpirApi
{
    public class EtpirStandIn
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string userName;
        private readonly string password;
        private readonly List<string> pccList;
        private readonly string dataFolder;
        private readonly HashSet<string> issuedTokens = new HashSet<string>();

        public EtpirStandIn(string address, string userName, string password, IEnumerable<string> pccList, string dataFolder)
        {
            listener.Prefixes.Add(address);
            this.userName = userName;
            this.password = password;
            this.pccList = new List<string>(pccList);
            this.dataFolder = dataFolder;
        }

        // args: address user-name password PCC,PCC,... data-folder
        static void Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine("usage: EtpirApi.exe http://127.0.0.1:5080/ USER PASSWORD PCC1,PCC2 DATA_FOLDER");
                return;
            }
            new EtpirStandIn(args[0], args[1], args[2], args[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), args[4]).Start();
            Console.WriteLine("Etpir stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            int status;
            object answer;
            if (request.HttpMethod == "POST" && path == "token")
            {
                var form = HttpUtility.ParseQueryString(body);
                if (form["grant_type"] == "password" && form["username"] == userName && form["password"] == password)
                {
                    string token = Guid.NewGuid().ToString("N");
                    issuedTokens.Add(token);
                    status = 200;
                    answer = new { access_token = token, token_type = "bearer" };
                }
                else
                {
                    status = 400;
                    answer = new { error = "invalid_grant" };
                }
            }
            else if (path.StartsWith("Etpir/") && !issuedTokens.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
            {
                status = 401;
                answer = new { Message = "Authorization has been denied for this request." };
            }
            else if (request.HttpMethod == "GET" && path == "Etpir/Pcclist")
            {
                status = 200;
                answer = new { Success = true, Payload = pccList };
            }
            else if (request.HttpMethod == "POST" && (path == "Etpir/InsertSabreFileMonitoringInfo" || path == "MirMaster/InsertFailedMIRData" || path == "IURMASTER/InsertIurData"))
            {
                status = Store(path.Substring(path.IndexOf('/') + 1), body) ? 200 : 400;
                answer = new { Success = status == 200 };
            }
            else
            {
                status = 404;
                answer = new { Message = "No such endpoint." };
            }

            Console.WriteLine($"{request.HttpMethod} /{path} {status}");
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private bool Store(string endpoint, string body)
        {
            JToken record;
            try
            {
                record = JToken.Parse(body);
            }
            catch (JsonReaderException)
            {
                return false;
            }
            File.AppendAllText(Path.Combine(dataFolder, endpoint + ".jsonl"), record.ToString(Formatting.None) + "\n");
            return true;
        }
    }
}
