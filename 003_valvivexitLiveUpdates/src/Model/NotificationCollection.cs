namespace valvivex.it.LiveUpdates.Model
{
    /// <summary>
    /// Notifications returned with an INotificationResponse.
    /// </summary>
    public class NotificationCollection
    {
    }
}
