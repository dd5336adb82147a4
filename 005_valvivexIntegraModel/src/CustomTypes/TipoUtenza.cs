/*
 * Two user types with implicit values; MMG is 0 and so the default.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum TipoUtenza
	{
		MMG,
		PLS
	}
}
