/*
 * Keys for stored settings with implicit values 0 to 12, so reordering or inserting members
 * changes the integer behind each later key.
 */
namespace valvivex.Integra.Model.CustomTypes
{
	public enum StoredSettingsKeys
	{
		Collaboratore,
		SubjectNameAutenticazione,
		SubjectNameFirma,
		IntegrazioneAttiva,
		MostraDocumenti,
		MostraDisallineamentiAnagrafici,
		RimuoviEsenzioni,
		Password,
		Username,
		Pin,
		TipologiaUtenza,
		TipoStampaCertificatoInps,
		ForzaTipoStampaRicettaMode
	}
}
