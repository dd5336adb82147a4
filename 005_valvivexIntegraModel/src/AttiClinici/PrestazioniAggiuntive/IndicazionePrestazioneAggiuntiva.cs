/*
 * Three indications with implicit values 0 to 2; Nessuna, being 0, is the default.
 */
namespace valvivex.Integra.Model.AttiClinici.PrestazioniAggiuntive
{
	public enum IndicazionePrestazioneAggiuntiva
	{
		Nessuna,
		ResidenzaProtetta,
		NODO
	}
}
