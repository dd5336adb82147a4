/*
 * Three modes with implicit values 0 to 2; ChiediSempre is the default.
 */
namespace valvivex.Integra.Model.Settings
{
	public enum MedicoCompetenteMode
	{
		ChiediSempre,
		MedicoSelezionato,
		MedicoPaziente
	}
}
