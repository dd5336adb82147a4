/*
 * Four categories with fixed integer values 0 to 3; NONSPECIFICATO, being 0, is what an unset
 * field holds.
 */
namespace valvivex.Integra.Model.AttiClinici.BilanciDiSalute
{
	public enum TipoCategoriaBilancioDiSalute
	{
		NONSPECIFICATO = 0,
		BILANCI_AL_CRONICO = 1,
		BILANCI_DI_SALUTE = 2,
		MODELLI_REGIONALI = 3
	}
}
