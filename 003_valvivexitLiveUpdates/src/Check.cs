using System;
using System.Collections.Generic;
using valvivex.it.LiveUpdates.Model;

namespace valvivex.it.LiveUpdates
{
    /// <summary>
    /// One product (or component) installation to check; Parameters carries extra values such as
    /// the user's region and ASL.
    /// </summary>
    public class Check : ICheck
    {
        public string DeviceId { get; set; }
        public string ClientIp { get; set; }
        public string ProductCode { get; set; }
        public string ProductVersion { get; set; }
        public OS OperatingSystem { get; set; }
        public Parameters Parameters { get; set; }
    }

    /// <summary>
    /// Licence agreement of a product user, submitted to the service.
    /// </summary>
    public class SetProductLicenseVersion
    {
        public string DeviceId { get; set; }
        public string ClientIp { get; set; }
        public string CustomerId { get; set; }
        public string ProductCode { get; set; }
        public string ProductVersion { get; set; }
        public string ProductCustomerId { get; set; }
        public string ProductUserId { get; set; }
        public string UserDescription { get; set; }
        public string LicenseVersion { get; set; }
        public DateTime LicenseAcceptanceDate { get; set; }
    }

    public class Parameters : List<Parameter>
    {
    }

    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
