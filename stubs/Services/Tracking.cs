// Stand-in for the tracking endpoint that CydaBex.Tracing posts its usage events to: a POST to
// /tracking/... with the x-api-key header the host was started with appends the posted events
// (one JSON line a post) to tracking.log in the data folder; any other key is refused.
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace Services
{
    internal static partial class Program
    {
        private static (int, string) Tracking(HttpListenerRequest request, string body)
        {
            if (ApiKey == "" || request.Headers["x-api-key"] != ApiKey)
                return (403, "");
            // Indented JSON has its line breaks only between tokens, so joining the trimmed lines
            // keeps the same JSON on one line.
            var line = string.Join(" ", body.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));
            File.AppendAllText(Path.Combine(DataFolder, "tracking.log"), line + Environment.NewLine);
            return (200, "");
        }
    }
}
