/*
 * Notification request contract; OSHelper.SetOSInformation can fill its OperatingSystem from the
 * running machine.
 */
using System;
namespace valvivex.it.LiveUpdates.Model
{
    public interface INotificationRequest
    {
        string DeviceId { get; set; }
        string HardwareId { get; set; }
        OS OperatingSystem { get; set; }
        Parameters Parameters { get; set; }
    }
}
