/*
 * Update-check request contract; OSHelper.SetOSInformation can fill OperatingSystem from the
 * running machine.
 */
using System;
namespace valvivex.it.LiveUpdates.Model
{
    public interface ICheck
    {
        string DeviceId { get; set; }
        string ClientIp { get; set; }
        string ProductCode { get; set; }
        string ProductVersion { get; set; }
        OS OperatingSystem { get; set; }
    }
}
