/*
 * Three archive types; Master is 0 and so the default, not NonSpecificato.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum TipoArchivioClinico
	{
		Master,
		Corrente,
		NonSpecificato
	}
}
