/*
 * Five levels with implicit values 0 to 4; inserting a member mid-list would shift every later
 * value.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum Differibilita
	{
		NONSPECIFICATA,
		URGENTE,
		BREVE,
		DIFFERITA,
		PROGRAMMATA
	}
}
