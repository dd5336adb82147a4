/*
 * Declares the operations the rest of the assembly calls for doctor, patient, certificate,
 * prescription and vaccination data. Records are chosen by integer owner, user, patient and record
 * ids, and most results come back as strings. Prescription and vaccination changes are declared in
 * Pre/Post pairs whose two members take identical parameters. The GetMessage, GetErrors and
 * GetResult methods read a response string returned by an earlier call.
 */
namespace LansaRen
{
    /// <summary>
    /// Being internal, the interface can only be referenced from inside its own assembly.
    /// </summary>
    internal interface ISerializer
    {
        string GetCertificatoINAIL(int OwnerId, int UserId, int PatientId, int INAILId);
        string GetCertificatoINPS(int OwnerId, int UserId, int PatientId, int INPSId);
        string GetMedico(int UserId);
        /// <summary>
        /// Unlike the lookups around it, this returns a bool instead of a string.
        /// </summary>
        bool SetCurrentUser(int UserId);
        string GetPaziente(int PatientId);
        /// <summary>
        /// This unsuffixed variant takes no CodEseStampa, unlike the Pre/Post pair below.
        /// </summary>
        string RegistraPrescrizione(int OwnerId, int UserId, int PatientId, int PrescriptionId);
        string GetApplicationStartParameter(string applicationCode, string codiceRegionaleMedico, string codiceFiscaleMedico, string versioneCatalogo, string versioneApplicativo);
        string GetFirmaeInvioParameter(bool value);
        string GetCodeByID(string id);
        string GetDisplayNameByID(string id);
        string RegistraPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, string CodEseStampa);
        string RegistraPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, string CodEseStampa);
        /// <summary>
        /// The print and modify pairs share the biffaR, BiffaN and DPC flags, and only the print
        /// pair adds AltreInfoRicettaStampa.
        /// </summary>
        string StampaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa, string AltreInfoRicettaStampa);
        string StampaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa, string AltreInfoRicettaStampa);
        string EliminaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId);
        string EliminaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId);
        string ModificaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa);
        string ModificaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa);
        /// <summary>
        /// restituisce il messaggio nell'XML contenuto in IntegraResponse della chiamata precedente, di un determinato slot
        /// </summary>
        /// <returns>il messaggio in formato stringa</returns>
        string GetMessage(string IntegraResponse, string Slot);
        /// <summary>
        /// Takes the same response and slot as GetMessage, while GetResult below takes the response
        /// alone.
        /// </summary>
        string GetErrors(string IntegraResponse, string Slot);
        string GetResult(string IntegraResponse);
        /// <summary>
        /// The vaccination pairs follow the prescription pairs but take a VaccinazioneId and no
        /// flags or print codes.
        /// </summary>
        string RegistraVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string RegistraVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string EliminaVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string EliminaVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string ModificaVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string ModificaVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId);
        string GetPrinterSettings(int UserId);
        string NormalizzaCodicePrestazione(string codice);
        /// <summary>
        /// This check takes an integer id, while the VerificaBlocco checks take string codes.
        /// </summary>
        bool IsPrestazioneCatalogoRegionale(int IdPrestazione);
        bool VerificaBloccoFarmaco(string codiceEsenzione, string ATC);
        bool VerificaBloccoSpecialistica(string codiceEsenzione, string codicePrestazione);
        bool VerificaBloccoSpecialisticaCatalogoRegionale(string codiceEsenzione, string codicePrestazione);
        /// <summary>
        /// Both loggers return nothing, so callers get no result back from them.
        /// </summary>
        void ErrorLogger(string message);
        void MessageLogger(string name, string message);
        string GetPatientSummary(int OwnerId, int UserId, int PatientId);
    }
}
