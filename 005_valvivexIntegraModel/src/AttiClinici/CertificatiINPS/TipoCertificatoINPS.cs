/*
 * Six certificate types with fixed values 0 to 5; default(TipoCertificatoINPS) is INIZIO.
 */
namespace valvivex.Integra.Model.AttiClinici.CertificatiINPS
{
	public enum TipoCertificatoINPS
	{
		INIZIO = 0,
		CONTINUATIVA = 1,
		RICADUTA = 2,
		PROTOCOLLO = 3,
		MALATTIA = 4,
		TELEMATICO1 = 5
	}
}
