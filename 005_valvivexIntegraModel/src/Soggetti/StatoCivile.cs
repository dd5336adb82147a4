/*
 * Nine civil states with implicit values 0 to 8; NONSPECIFICATO is the zero default.
 */
namespace valvivex.Integra.Model.Soggetti
{
	public enum StatoCivile
	{
		NONSPECIFICATO,
		CELIBENUBILE,
		TUTELATO,
		VEDOVO,
		SEPARATOLEGALMENTE,
		FIGLIOMINORE,
		DIVORZIATO,
		DECEDUTO,
		CONIUGATO
	}
}
