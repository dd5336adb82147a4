/*
 * Five sources with implicit values 0 to 4; Sconosciuta, being 0, is the default.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum ProvenienzaEsenzione
	{
		Sconosciuta,
		Asl,
		Medico,
		Regionale,
		Nazionale
	}
}
