// Stand-in for the personnel service (PersonnelService) that the AIS connector's
// PersonnelServiceClient calls: it stores each user's key/values under the data folder and
// returns what was stored; it never answers a value (a licence state neither) it was not sent.
//   GET {address}/setUserDetail?userID=&taxCode=&key=&value=
//   GET {address}/getUserDetail?userID=&key=&taxCode=
// with {address} = http://127.0.0.1:<port>/PersonnelService.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;

namespace Services
{
    internal static partial class Program
    {
        /// <summary>The personnel service's paths under /PersonnelService/.</summary>
        private static (int, string) Personnel(HttpListenerRequest request, string body)
        {
            if (request.Url.AbsolutePath.EndsWith("/setUserDetail", StringComparison.OrdinalIgnoreCase)) return SetUserDetail(request, body);
            if (request.Url.AbsolutePath.EndsWith("/getUserDetail", StringComparison.OrdinalIgnoreCase)) return GetUserDetail(request, body);
            return (404, "");
        }

        /// <summary>The file of a user's key/values, one "key TAB value" a line.</summary>
        private static string PersonnelFile(HttpListenerRequest request)
        {
            string folder = Path.Combine(DataFolder, "personnel");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, new Guid(request.QueryString["userID"]).ToString() + ".txt");
        }

        /// <summary>Stores the key's value; keys are matched without case, as the connector's own
        /// cache matches them (it asks for the keys it checks in lower case).</summary>
        private static (int, string) SetUserDetail(HttpListenerRequest request, string body)
        {
            string file = PersonnelFile(request);
            string key = request.QueryString["key"];
            var lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => !string.Equals(l.Split('\t')[0], key, StringComparison.OrdinalIgnoreCase)).ToList() : new System.Collections.Generic.List<string>();
            lines.Add(key + "\t" + request.QueryString["value"]);
            File.WriteAllLines(file, lines);
            return (200, "");
        }

        /// <summary>Answers the stored value of the key, empty when none was stored.</summary>
        private static (int, string) GetUserDetail(HttpListenerRequest request, string body)
        {
            string file = PersonnelFile(request);
            string key = request.QueryString["key"];
            string line = File.Exists(file) ? File.ReadAllLines(file).FirstOrDefault(l => string.Equals(l.Split('\t')[0], key, StringComparison.OrdinalIgnoreCase)) : null;
            string value = line == null ? "" : line.Substring(line.IndexOf('\t') + 1);
            return (200, "<GetUserDetailResponse xmlns=\"http://valvivex.it/AIS/Services/\"><GetUserDetailResult>"
                + SecurityElement.Escape(value) + "</GetUserDetailResult></GetUserDetailResponse>");
        }
    }
}
