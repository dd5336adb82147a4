/*
 * Shape of one tracked event as it is serialized to JSON by Newtonsoft.Json, with snake_case
 * property names set by attributes; Tracing builds these, queues them in a file and posts them in
 * batches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CydaBex.Model
{
    class EventData
    {
        [JsonProperty("channel")]
        public string Channel
        {
            get; set;
        }

        [JsonProperty("client_id")]
        public string ClientId
        {
            get; set;
        }

        /// <summary>
        /// Left out of the JSON when null, which is what Tracing sets when no uid is given.
        /// </summary>
        [JsonProperty("user_id", NullValueHandling = NullValueHandling.Ignore)]
        public string UserId
        {
            get; set;
        }

        [JsonProperty("campaign")]
        public string Campaign
        {
            get; set;
        }

        [JsonProperty("action")]
        public string Action
        {
            get; set;
        }

        [JsonProperty("category")]
        public string Category
        {
            get; set;
        }

        [JsonProperty("dimension")]
        public Dictionary<string, string> Dimension
        {
            get; set;
        }

        [JsonProperty("timestamp")]
        public DateTime Timestamp
        {
            get; set;
        }
        /// <summary>
        /// A new event gets the fixed channel, the local time of its creation and an empty
        /// dimension map; object initializers may replace any of these afterwards.
        /// </summary>
        public EventData()
        {
            Channel = "WICOM-AIS-IT";
            Timestamp = DateTime.Now;
            Dimension = new Dictionary<string, string>();
        }
    }
}
