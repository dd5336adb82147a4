/*
 * String scope constants; being const, their values are compiled into every assembly that
 * references them.
 */
namespace valvivex.Integra.Model.Settings
{
	public static class SettingsScope
	{
		public const string NONSPECIFICATO = "NONSPECIFICATO";
		public const string PrinterSettingsPromemoria = "PRINTERSETTINGSPROMEMORIA";
	}
}
