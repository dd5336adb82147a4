/*
 * Internal by default, it pairs a notification status with a collection of notifications.
 */
namespace valvivex.it.LiveUpdates.Model
{
    interface INotificationResponse
    {
        NotificationStatus Status { get; set; }
        NotificationCollection Notifications { get; set; }
    }
}
