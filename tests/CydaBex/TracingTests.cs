/*
 * Runs the tracing client inside AppDomains created for the test and checks what reaches a local
 * tracking endpoint. That endpoint listens on the port and API key read from the library's own
 * resources. Host is created in the child domain and reached through a proxy. Start unloads any
 * previous domain before making a new one, so every start begins with fresh statics. Received
 * polls the endpoint's log, which holds one JSON array per line, and flattens it into events. The
 * tests cover which calls produce events, the hashed user id and dimensions, queuing while nothing
 * listens, and a flag file that selects the quality endpoint.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CydaBex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.CydaBex
{
    /// <summary>
    /// Tracing keeps its queue, client id and HTTP client in statics set once per AppDomain, so
    /// each start of the host is a fresh domain here; %ProgramData% (the queue's folder) is the
    /// test's own, the tracking endpoint the stubs/Services stand-in at the address and key of
    /// CydaBex's resources.
    /// </summary>
    public class TracingTests : IDisposable
    {
        /// <summary>
        /// MarshalByRefObject makes CreateInstanceAndUnwrap return a proxy, so the Tracing instance
        /// and its statics live in the child domain.
        /// </summary>
        public class Host : MarshalByRefObject
        {
            readonly Tracing tracing = new Tracing();

            public void Trace(string action, string role)
            {
                tracing.Trace("banner", action, "menu", "Venere", "Lazio", "RM", "medico1", role);
            }
        }

        readonly string dir = Path.Combine(Path.GetTempPath(), "cydabex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Reads the endpoint address and key by resource name, so the local service listens
        /// exactly where the library sends.
        /// </summary>
        readonly ResourceManager resources = new ResourceManager("CydaBex.Properties.Resources", typeof(Tracing).Assembly);
        AppDomain domain;
        ServicesStandIn service;

        string Queue => Path.Combine(dir, "VALVIVEX", "CydaBex", "Trace.log");

        public TracingTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Queue));
            // Environment variables are process-wide, so child domains created later resolve their
            // queue under dir too.
            Environment.SetEnvironmentVariable("ProgramData", dir);
        }

        public void Dispose()
        {
            service?.Dispose();
            AppDomain.Unload(domain);
            Directory.Delete(dir, true);
        }

        Host Start()
        {
            if (domain != null)
                AppDomain.Unload(domain);
            // Passing the current setup information lets the child domain load the test and
            // library assemblies from the same base directory.
            domain = AppDomain.CreateDomain("CydaBex", null, AppDomain.CurrentDomain.SetupInformation);
            return (Host)domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
        }

        void StartService(string address, string apiKey)
        {
            // Only the port is taken from the resource URI; the service writes tracking.log into
            // dir.
            service = new ServicesStandIn(dir, new Uri(resources.GetString(address)).Port, resources.GetString(apiKey));
        }

        /// <summary>
        /// The events the endpoint accepted, once it holds the expected count (and a moment
        /// more, for any sent twice).
        /// </summary>
        JObject[] Received(int count)
        {
            var file = Path.Combine(dir, "tracking.log");
            // Waits at most 100 times at 100 ms for the log to reach the expected number of lines.
            for (var i = 0; i < 100 && (!File.Exists(file) || File.ReadAllLines(file).Length < count); i++)
                Thread.Sleep(100);
            // The extra half second lets any duplicate send arrive before counting.
            Thread.Sleep(500);
            // With no log file the result is an empty array, not an exception.
            return File.Exists(file) ? File.ReadAllLines(file).SelectMany(l => JArray.Parse(l)).Cast<JObject>().ToArray() : new JObject[0];
        }

        [Fact]
        public void ThreeCallsGiveThreeEventsEachOnce()
        {
            StartService("EndpointBaseAddressProduction", "ApiKeyProduction");
            var host = Start();
            host.Trace("apertura", "MMG");
            // A null action produces no event. A null role and a blank role still produce events,
            // which is why three events are expected from four calls.
            host.Trace(null, "MMG");
            host.Trace("stampa", null);
            host.Trace("chiusura", " ");

            var events = Received(3);
            Assert.Equal(new[] { "apertura", "stampa", "chiusura" }, events.Select(e => (string)e["action"]));
            // SHA-256 of the ASCII bytes, as uppercase hex with BitConverter's hyphens removed.
            var hash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes("medico1"))).Replace("-", "");
            Assert.All(events, e => Assert.Equal(hash, (string)e["user_id"]));
            // Only the first event has user_type; a null or blank role leaves the dimension with
            // the three remaining values.
            Assert.Equal(new[] { "software", "region", "province", "user_type" }, ((JObject)events[0]["dimension"]).Properties().Select(p => p.Name));
            Assert.Equal("MMG", (string)events[0]["dimension"]["user_type"]);
            Assert.All(events.Skip(1), e => Assert.Equal(new[] { "Venere", "Lazio", "RM" }, ((JObject)e["dimension"]).Properties().Select(p => (string)p.Value)));
        }

        [Fact]
        public void EventsWaitInTheQueueFileUntilTheEndpointIsBack()
        {
            // No service is started yet, so both events stay in the queue file as one JSON array.
            var host = Start();
            host.Trace("apertura", null);
            host.Trace("stampa", null);
            Thread.Sleep(1000);
            Assert.Equal(new[] { "apertura", "stampa" }, JArray.Parse(File.ReadAllText(Queue)).Select(e => (string)e["action"]));

            StartService("EndpointBaseAddressProduction", "ApiKeyProduction");
            // A new domain, started once the service is up, delivers the two queued events ahead
            // of its own, each only once.
            Start().Trace("chiusura", null);
            Assert.Equal(new[] { "apertura", "stampa", "chiusura" }, Received(3).Select(e => (string)e["action"]));
        }

        [Fact]
        public void QualityFlagSendsToTheQualityEndpoint()
        {
            // An empty quality.on file next to the queue switches to the quality address and key.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(Queue), "quality.on"), "");
            StartService("EndpointBaseAddressQuality", "ApiKeyQuality");
            Start().Trace("apertura", null);
            Assert.Equal("apertura", (string)Assert.Single(Received(1))["action"]);
        }
    }
}
