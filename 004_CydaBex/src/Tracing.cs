/*
 * Records usage events for COM callers. Each Trace call builds an EventData, appends it to a
 * process-wide in-memory queue loaded lazily from a JSON file, rewrites that file, and starts a
 * background send once the queue holds a full batch. SendTrace posts the oldest batch as JSON to
 * the tracking endpoint and removes those events only after a success status, then chains another
 * send while enough events remain. The queue list doubles as the lock for reads, changes and
 * saves, while sendLock keeps sends one at a time. The HTTP client is built on first use, choosing
 * quality or production settings by a flag file beside the queue file.
 */
using valvivex.it.LiveUpdates.Helpers;
using valvivex.Logging;
using CydaBex.Model;
using CydaBex.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace CydaBex
{
    [Guid("FCEA9A1E-9DDC-42DF-B5F7-DE90E03A7183")]
    [ComVisible(true)]
    public class Tracing : ITracing
    {
        #region Private Members

        /// <summary>
        /// Read once per process and stamped as the client id on each event this process builds.
        /// </summary>
        static readonly string ClientId = Hardware.Identifier();
        /// <summary>
        /// Environment variables in the configured relative path are expanded, so the queue file's
        /// location depends on the process's environment.
        /// </summary>
        static readonly string TraceQueueFullPath = Path.Combine(Environment.ExpandEnvironmentVariables(Resources.TraceQueueRelativePath), Resources.TraceQueueFileName);
        /// <summary>
        /// Batch size for a send: with 1, each post carries just the oldest event, and a send is
        /// started as soon as one event is queued.
        /// </summary>
        static readonly int TraceMessageMaxSize = 1;
        /// <summary>
        /// Lazy in its default thread-safe mode, so the client and its endpoint choice are made
        /// once, on first use, and kept for the life of the process.
        /// </summary>
        static readonly Lazy<HttpClient> lazyHttpClient = new Lazy<HttpClient>(() =>
        {
            return InitHttpClient();
        });

        /// <summary>
        /// Per-instance cache of the last uid hashed and its hash, so GetMd5Hash can skip rehashing
        /// a repeated uid.
        /// </summary>
        string currentUidValue = string.Empty;
        string currentUidHash = string.Empty;
        /// <summary>
        /// Shared by all instances; the file is read on first access, so events left by an earlier
        /// run sit at the head and are sent before new ones.
        /// </summary>
        static readonly Lazy<List<EventData>> lazyTraceQueue = new Lazy<List<EventData>>(() => 
        { 
            return ReadTraceQueue(TraceQueueFullPath); 
        });

        /// <summary>
        /// One send at a time: the oldest events are read, posted and removed as one step, so
        /// each event is posted once.
        /// </summary>
        static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        static HttpClient Client => lazyHttpClient.Value;
        static List<EventData> TraceQueue => lazyTraceQueue.Value;

        #endregion

        #region Public Methods

        public void Trace(string bannerName, string action, string category, string software, string region, string province, string uid, string role)
        {
            try
            {
                Log.Current.Debug("Inizio tracciamento dell'evento " + action);
                // A null or empty action is rejected; the throw lands in the catch below, so the
                // event is logged as an error and never queued.
                if (string.IsNullOrEmpty(action))
                    throw new ArgumentNullException("action");

                var eventData = BuildEventData(bannerName, action, category, software, region, province, uid, role);

                lock (TraceQueue)
                {
                    Log.Current.Debug("Accodamento evento");
                    TraceQueue.Add(eventData);
                }

                // Saved before sending so the event survives a restart if the post fails.
                SaveTraceQueue();

                // The send is fire-and-forget; Trace returns without waiting for the post.
                if (TraceQueue.Count() >= TraceMessageMaxSize)
                {
                    Task.Run(() => SendTrace());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged here and not passed back to the COM caller.
                Log.Current.Error(ex, "Errore in fase di tracciamento", new string[] { "CydaBex" });
            }
        }
        #endregion

        #region Private Methods

        private EventData BuildEventData(string bannerName, string action, string category, string software, string region, string province, string uid, string role)
        {
            Log.Current.Debug("Creazione traceEvent");

            // UserId is the hex hash of uid, or null when uid is blank, in which case the JSON
            // omits user_id; the three dimension keys are present even when their values are null.
            var traceEvent = new EventData
            {
                ClientId = ClientId,
                Campaign = bannerName,
                Action = action,
                Category = category,
                UserId = GetMd5Hash(uid),
                Dimension = new Dictionary<string, string>{
                    { "software", software },
                    { "region", region },
                    { "province", province },
                }
            };

            // user_type is added only for a non-blank role.
            if (!string.IsNullOrWhiteSpace(role))
            {
                traceEvent.Dimension.Add("user_type", role);
            }

            return traceEvent;
        }

        private static HttpClient InitHttpClient()
        {
            var endpointBaseAddress = Resources.EndpointBaseAddressProduction;
            var apiKey = Resources.ApiKeyProduction;

            // The flag file's presence, not its content, switches to the quality endpoint and key;
            // it is looked for in the queue directory.
            var generalQualityFlagPath = Path.Combine(Environment.ExpandEnvironmentVariables(Resources.TraceQueueRelativePath), "quality.on");
            if (File.Exists(generalQualityFlagPath))
            {
                endpointBaseAddress = Resources.EndpointBaseAddressQuality;
                apiKey = Resources.ApiKeyQuality;
            }

            // Every request carries the chosen key in the x-api-key header, and endpoint paths are
            // resolved against BaseAddress.
            var client = new HttpClient
            {
                BaseAddress = new Uri(endpointBaseAddress),
                DefaultRequestHeaders = { { "x-api-key", apiKey } }
            };

            return client;
        }

        private static List<EventData> ReadTraceQueue(string fileName)
        {
            var log = new List<EventData>();

            try
            {
                // The directory is created here so that later saves can open the queue file inside
                // it.
                var directoryName = Path.GetDirectoryName(fileName);

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (File.Exists(fileName))
                {

                    using (var file = new StreamReader(fileName))
                    using (JsonTextReader reader = new JsonTextReader(file))
                    {
                        JsonSerializer serializer = new JsonSerializer()
                        {
                            Formatting = Formatting.Indented
                        };

                        // A null result from the serializer becomes an empty list, so the queue is
                        // never null.
                        log = serializer.Deserialize<List<EventData>>(reader) ?? new List<EventData>();
                    }
                }
            }
            catch (Exception ex)
            {
                // An unreadable or malformed file is logged and the queue starts empty, so the
                // next save replaces that file's content.
                Log.Current.Error(ex, "Errore in fase di lettura TraceQueue", new string[] { "CydaBex" });
            }

            return log;
        }

        private void SaveTraceQueue()
        {
            try
            {
                Log.Current.Debug("Salvataggio Trace.Log");

                // Overwrites the whole file with the current queue each time, under the queue's
                // lock so the queue is not changed nor the file written by another save meanwhile.
                lock (TraceQueue)
                using (var file = new StreamWriter(TraceQueueFullPath))
                using (JsonTextWriter writer = new JsonTextWriter(file))
                {
                    JsonSerializer serializer = new JsonSerializer()
                    {
                        Formatting = Formatting.Indented
                    };

                    serializer.Serialize(writer, TraceQueue);
                }

            }
            catch (Exception ex)
            {
                // A failed save is only logged; the queue stays in memory and is written again by
                // the next save.
                Log.Current.Error(ex, "Errore in fase di scrittura TraceQueue", new string[] { "CydaBex" });
            }
        }

        private async void SendTrace()
        {
            // Held until the finally block, so a follow-up send started below waits here until
            // this one releases it.
            await sendLock.WaitAsync();
            try
            {
                Log.Current.Debug("Invio evento");

                // Sends the oldest events first; a send that finds them already sent has nothing
                // to do.
                List<EventData> events;
                lock (TraceQueue)
                {
                    // Another send may already have posted and removed the events this one was
                    // started for.
                    if (TraceQueue.Count() < TraceMessageMaxSize)
                        return;
                    // Takes a copy of the first batch; the events stay queued until the post
                    // succeeds.
                    events = TraceQueue.GetRange(0, TraceMessageMaxSize);
                }
                var x = JsonConvert.SerializeObject(events, Formatting.Indented);

                var data = new StringContent(x, Encoding.UTF8, "application/json");

                var response = await Client.PostAsync(Resources.EndpointEventTracking, data);
                // On a failed status or an exception, the events stay at the head of the queue and
                // are retried by the send that follows the next Trace call.
                if (response.IsSuccessStatusCode)
                {
                    lock (TraceQueue)
                    {
                        // With batch size 1 and queue [A, B]: A was posted, so RemoveRange drops
                        // it, the file is rewritten with [B], and the count check below starts
                        // another send for B.
                        TraceQueue.RemoveRange(0, TraceMessageMaxSize);
                    }

                    SaveTraceQueue();

                    if (TraceQueue.Count() >= TraceMessageMaxSize)
                    {
                        await Task.Run(() => SendTrace());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Current.Error(ex, "Errore in fase di invio Trace", new string[] { "CydaBex" });
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Returns the uppercase hex SHA-256 of the value's ASCII bytes: 32 bytes give 64
        /// characters, since X2 writes each byte as two digits, so 10 becomes 0A. A blank value
        /// gives null, and a repeat of the last value returns the cached hash without hashing
        /// again.
        /// </summary>
        private string GetMd5Hash(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (value == currentUidValue)
            {
                return currentUidHash;
            }

            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] data = sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(value));

                StringBuilder sBuilder = new StringBuilder();

                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("X2"));
                }

                currentUidValue = value;
                currentUidHash = sBuilder.ToString();
            }

            return currentUidHash;
        }

        #endregion        
    }
}
