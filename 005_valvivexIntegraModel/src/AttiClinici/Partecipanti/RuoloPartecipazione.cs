/*
 * Six roles with fixed values 0 to 5; an unset value reads as AUTORE.
 */
namespace valvivex.Integra.Model.AttiClinici.Partecipanti
{
	public enum RuoloPartecipazione
	{
		AUTORE = 0,
		SOGGETTO = 1,
		SUGGERITORE = 2,
		CUSTODE = 3,
		FIRMATARIO = 4,
		DATAENTERER = 5
	}
}
