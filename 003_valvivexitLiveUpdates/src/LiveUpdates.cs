/*
 * Plain enums for statuses, priority and product type. None sets explicit values, so each member's
 * number is its zero-based position.
 */
namespace valvivex.it.LiveUpdates
{
    public enum ActivationLicenseStatus
    {
        Succesfully,
        Error
    }
    public enum CheckActivationLicenseStatus
    {
        Succesfully,
        ToActivate,
        Error
    }
    public enum CheckStatus
    {
        ToUpdate,
        Updated
    }
    public enum NotificationStatus
    {
        OK,
        Error
    }
    /// <summary>
    /// Normal is 0, Low 1 and High 2, so numeric order does not rank urgency.
    /// </summary>
    public enum Priority
    {
        Normal,
        Low,
        High
    }
    public enum ProductLicenseVersionStatus
    {
        Submitted,
        Error
    }
    public enum ProductType
    {
        AIS,
        ADDON
    }
    public enum RegisterStatus
    {
        OK,
        Error
    }
    public enum SendInfoStatus
    {
        OK,
        Error
    }
}
