namespace valvivex.it.LiveUpdates.Model
{
    /// <summary>
    /// Request of a product's settings file for one user; FileHelper.ComposeFilename names the
    /// downloaded file from it.
    /// </summary>
    public class CheckSettings
    {
        public string ProductCode { get; set; }
        public string UserID { get; set; }
    }

    public class CheckSettingsResponse
    {
        public string Link { get; set; }
        public string publishdate { get; set; }
    }
}
