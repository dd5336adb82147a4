/*
 * Six types with implicit values 0 to 5; sconosciuta, being 0, is the default.
 */
namespace valvivex.Integra.Model.AttiClinici.PrestazioniAggiuntive
{
	public enum TipoPrestazioneAggiuntiva
	{
		sconosciuta,
		ADI,
		ADP,
		PPIP,
		BdS,
		Occasionale
	}
}
