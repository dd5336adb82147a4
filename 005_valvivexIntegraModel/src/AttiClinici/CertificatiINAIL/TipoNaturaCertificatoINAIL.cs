/*
 * Seven natures with fixed values 0 to 6; INIZIO, being 0, is the default value.
 */
namespace valvivex.Integra.Model.AttiClinici.CertificatiINAIL
{
	public enum TipoNaturaCertificatoINAIL
	{
		INIZIO = 0,
		CONTINUATIVO = 1,
		DEFINITIVO = 2,
		RIAMMISSIONETEMPORANEA = 3,
		SOSPENSIONE = 4,
		MODIFICA = 5,
		RIPRESA = 6
	}
}
