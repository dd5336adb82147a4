/*
 * Plain holder of a validity flag, a demo flag and a demo day count.
 */
namespace valvivex.Integra.Model.Settings
{
    public class InfoLic
    {
        public bool Valid { get; set; }
        public bool DemoMode { get; set; }
        public int DemoDays { get; set; }
    }
}
