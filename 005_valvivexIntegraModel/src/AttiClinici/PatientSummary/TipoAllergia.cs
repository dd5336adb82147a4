/*
 * Distinguishes a drug allergy from an allergy to any other substance.
 */
namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
	public enum TipoAllergia
	{
		Farmaco,
		AltraSostanza
	}
}
