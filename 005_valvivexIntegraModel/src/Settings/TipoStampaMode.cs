/*
 * Three print modes with implicit values; PROMEMORIA is 0 and therefore the default.
 */
namespace valvivex.Integra.Model.Settings
{
	public enum TipoStampaMode
	{
		PROMEMORIA,
		RICETTASSN,
		NOSTAMPA
	}
}
