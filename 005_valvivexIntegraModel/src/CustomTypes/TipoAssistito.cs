/*
 * Patient types with explicit values: NONDEFINITO is -1, so default(TipoAssistito) is SSN (0), not
 * the undefined member; the remaining codes run contiguously from 0 to 15.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum TipoAssistito
	{
		NONDEFINITO = -1,
		SSN = 0,
		SASN_ITALIANINAVIGANTI = 1,
		NE_ASSISTITODAISTITUZIONIEUROPEE = 2,
		NX_ASSISTITODAISTITUZIONIEXTRAEUROPEE = 3,
		UE_ASSICURATODAISTITUZIONIEUROPEE = 4,
		EE_ASSICURATODAISTITUZIONIEXTRAEUROPEE = 5,
		STP_STRANIEROTEMPORANEAMENTEPRESENTE = 6,
		S1_EUROPEONONISCRITTO = 7,
		Aid = 8,
		Detenuto = 9,
		EXLSU = 10,
		EXLSULibero_professionista = 11,
		Figli_di_madri_con_tbc = 12,
		Figlio_stessa_azienda = 13,
		Privo_di_medico = 14,
		Profugo = 15
	}
}
