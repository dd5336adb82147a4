// Stand-in for the tracking endpoint that CydaBex.Tracing posts its usage events to: a POST to
// /tracking/... with the x-api-key header the host was started with appends the posted events
// (one JSON line a post) to tracking.log in the data folder; any other key is refused.
using System;
using System.IO;
using System.Net;

namespace Services
{
    internal static partial class Program
    {
        private static (int, string) Tracking(HttpListenerRequest request, string body)
        {
            if (ApiKey == "" || request.Headers["x-api-key"] != ApiKey)
                return (403, "");
            File.AppendAllText(Path.Combine(DataFolder, "tracking.log"), Json.Serialize(Json.DeserializeObject(body)) + Environment.NewLine);
            return (200, "");
        }
    }
}
