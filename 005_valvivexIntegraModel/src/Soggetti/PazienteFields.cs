/*
 * Patient fields with implicit values 0 to 28 in declaration order; CodiceFiscalePaziente is the
 * zero default, and inserting a member anywhere but the end renumbers every later field.
 */
namespace valvivex.Integra.Model.Soggetti
{
	public enum PazienteFields
	{
		CodiceFiscalePaziente,
		StatoIntegrazionePaziente,
		CognomePaziente,
		NomePaziente,
		DataNascitaPaziente,
		DataInizioAssistenzaPaziente,
		DataFineAssistenzaPaziente,
		DataFineAssistenzaSSNPaziente,
		CodiceAslPaziente,
		SessoPaziente,
		ComuneNascitaPaziente,
		ComuneDomicilioPaziente,
		ComuneResidenzaPaziente,
		IndirizzoDomicilioPaziente,
		IndirizzoResidenzaPaziente,
		EsenzioniPaziente,
		TipoPaziente,
		CittadinanzaPaziente,
		CodiceSanitarioPazienteSSN,
		EmailPaziente,
		TelefonoDomicilioPaziente,
		TelefonoCellularePaziente,
		FaxPaziente,
		StatoCivilePaziente,
		Note,
		Motivo,
		CodiceSanitarioPazienteRegionale,
		MasterPatientIndex,
		/// <summary>
		/// Last member, value 28; fields appended after it leave existing numbers unchanged.
		/// </summary>
		DataDecessoPaziente
	}
}
