/*
 * Three states with implicit values; the zero default is NonIntegrato, not Sconosciuto.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum StatoIntegrazioneAssistito
	{
		NonIntegrato,
		Integrato,
		Sconosciuto
	}
}
