namespace valvivex.it.LiveUpdates.Model
{
    /// <summary>
    /// The service's answers, as UpdatesManager reads them back.
    /// </summary>
    public class CheckResponse : ICheckResponse
    {
        public CheckStatus Status { get; set; }
        public string Message { get; set; }
        public string Link { get; set; }
        public string Behavior { get; set; }
    }

    public class SetProductLicenseVersionResponse
    {
        public ProductLicenseVersionStatus Status { get; set; }
    }
}
