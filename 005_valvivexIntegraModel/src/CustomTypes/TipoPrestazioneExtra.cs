/*
 * Six kinds with implicit values 0 to 5; A, being 0, is the default.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum TipoPrestazioneExtra
	{
		A,
		P,
		I,
		O,
		B,
		Contributo
	}
}
