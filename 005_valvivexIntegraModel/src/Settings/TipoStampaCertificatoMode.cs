/*
 * Three print modes with implicit values; DueFogli, at 0, is the default.
 */
namespace valvivex.Integra.Model.Settings
{
	public enum TipoStampaCertificatoMode
	{
		DueFogli,
		UnicoFoglio,
		SoloCopiaPerLavoratore
	}
}
