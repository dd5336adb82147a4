/*
 * Three modes with implicit values; TastoALTPremuto, being 0, is the default.
 */
namespace valvivex.Integra.Model.Settings
{
	public enum ForzaTipoStampaRicettaMode
	{
		TastoALTPremuto,
		ChiediSempre,
		Mai
	}
}
