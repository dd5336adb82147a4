// Stand-in for the web services the back end calls (the live-update service, the personnel
// service, the tracking endpoint): one small console program, an HttpListener on 127.0.0.1 at the
// port given on its command line, keeping what it is sent in a data folder.
//   mono Services.exe <port> <dataFolder> [trackingApiKey]
// Each service answers the paths of its own file (Routes); it never invents a licence state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Services
{
    internal static partial class Program
    {
        /// <summary>The data folder given on the command line.</summary>
        internal static string DataFolder;

        /// <summary>The API key the tracking endpoint accepts (empty: none given).</summary>
        internal static string ApiKey = "";

        /// <summary>Path prefix -> handler giving the status code and the body of the answer; each
        /// service's file adds its own paths.</summary>
        private static readonly Dictionary<string, Func<HttpListenerRequest, string, (int Status, string Body)>> Routes =
            new Dictionary<string, Func<HttpListenerRequest, string, (int, string)>>(StringComparer.OrdinalIgnoreCase);

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Services.exe <port> <dataFolder> [trackingApiKey]");
                return 2;
            }
            DataFolder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(DataFolder);
            if (args.Length > 2) ApiKey = args[2];

            Routes.Add("/PersonnelService/", Personnel);
            Routes.Add("/LiveUpdates/", LiveUpdate);
            Routes.Add("/tracking/", Tracking);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                (int Status, string Body) answer = (404, "");
                try
                {
                    foreach (var route in Routes)
                        if (context.Request.Url.AbsolutePath.StartsWith(route.Key, StringComparison.OrdinalIgnoreCase))
                        {
                            lock (Routes) answer = route.Value(context.Request, body);
                            break;
                        }
                }
                catch (Exception ex)
                {
                    answer = (500, ex.Message);
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + answer.Status);
                var bytes = Encoding.UTF8.GetBytes(answer.Body ?? "");
                context.Response.StatusCode = answer.Status;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
