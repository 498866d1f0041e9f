/*
 * A response envelope with no logic. It carries the request URL and string timestamps, a Success
 * flag with a Message, and a Payload of strings whose kind PayloadType names. It also holds
 * several extra timing slots, the counters TotalVolume and Take, and an IsComplete flag. All times
 * are strings, so no format is enforced.
 */
using System.Collections.Generic;

namespace SabreTourMonitoring.Model
{
    public class PccResponseModel
    {
        public string RequestTime { get; set; }
        public string ResponseTime { get; set; }
        public string RequestURL { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public string PayloadType { get; set; }
        public List<string> Payload { get; set; }
        public string ApiRequestTime { get; set; }
        public string ApiResponseTime { get; set; }
        public string MainApiRequestTime { get; set; }
        public string MainApiResponseTime { get; set; }
        public string Time1 { get; set; }
        public string Time2 { get; set; }
        public string Time3 { get; set; }
        public string Time4 { get; set; }
        public string Time5 { get; set; }

        public int TotalVolume { get; set; }
        public int Take { get; set; }
        public bool IsComplete { get; set; }

    }
}
