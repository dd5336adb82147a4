// Stand-in for the live-update service that valvivexitLiveUpdates' UpdatesManager posts to
// (<address>/Check, <address>/SetProductLicenseVersion, JSON). A check is answered from the
// catalogue in the data folder, catalogue.txt, one "<ProductCode> <Version> <Link>" a line:
// ToUpdate with the link when it holds a newer version of the checked code, Updated otherwise;
// each check is appended to checks.txt with its answer. Each licence submission is appended to
// licenses.txt with the answer given, Submitted when it names the device, the product, its
// customer and user (each id after its "<product>:customers:" / "<product>:users:" prefix) and the
// licence version, Error otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Services
{
    internal static partial class Program
    {
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        private static (int, string) LiveUpdate(HttpListenerRequest request, string body)
        {
            var values = (Dictionary<string, object>)Json.DeserializeObject(body);
            string method = request.Url.AbsolutePath.Split('/').Last();
            if (method.Equals("Check", StringComparison.OrdinalIgnoreCase))
            {
                string code = (string)values["ProductCode"];
                Version version = new Version((string)values["ProductVersion"]);
                string catalogue = Path.Combine(DataFolder, "catalogue.txt");
                string[] found = (File.Exists(catalogue) ? File.ReadAllLines(catalogue) : new string[0])
                    .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    .FirstOrDefault(item => item.Length == 3 && item[0].Equals(code, StringComparison.OrdinalIgnoreCase) && new Version(item[1]) > version);
                string answer = found == null ? "Updated" : "ToUpdate " + found[1];
                Console.WriteLine("check " + code + " " + version + ": " + answer);
                File.AppendAllText(Path.Combine(DataFolder, "checks.txt"), answer + "\t" + body + Environment.NewLine);
                if (found == null)
                    return (200, Json.Serialize(new { Status = "Updated" }));
                return (200, Json.Serialize(new { Status = "ToUpdate", Message = code + " " + found[1], Link = found[2] }));
            }
            if (method.Equals("SetProductLicenseVersion", StringComparison.OrdinalIgnoreCase))
            {
                bool complete = new[] { "DeviceId", "ProductCode", "ProductCustomerId", "ProductUserId", "LicenseVersion" }
                    .All(name => values.ContainsKey(name) && !string.IsNullOrEmpty(values[name] as string))
                    && new[] { "ProductCustomerId", "ProductUserId" }.All(name => ((string)values[name]).Split(';').All(id => !id.Trim().EndsWith(":")));
                string status = complete ? "Submitted" : "Error";
                File.AppendAllText(Path.Combine(DataFolder, "licenses.txt"), status + "\t" + body + Environment.NewLine);
                return (200, Json.Serialize(new { Status = status }));
            }
            return (404, "");
        }
    }
}
