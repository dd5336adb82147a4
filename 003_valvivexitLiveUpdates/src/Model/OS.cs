namespace valvivex.it.LiveUpdates.Model
{
    /// <summary>
    /// Operating system of the checked installation, as OSHelper.SetOSInformation reads it.
    /// </summary>
    public class OS
    {
        public string Type { get; set; }
        public string Version { get; set; }
    }
}
