/*
 * Declares the enums for document type, document state and confidentiality level. For example,
 * EventoPrestazioneAggiuntiva sets its Tipo to PRESTAZIONEAGGIUNTIVA. None of the enums gives
 * explicit values, so each member's number follows its position. Inserting a member shifts the
 * numbers of every member after it. Renaming a member changes the name the DataContractSerializer
 * writes.
 */
using System.Xml.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici.Partecipanti;
using valvivex.Integra.Model.AttiClinici.CertificatiINAIL;
using valvivex.Integra.Model.AttiClinici.CertificatiINPS;
using valvivex.Integra.Model.AttiClinici.BilanciDiSalute;
using valvivex.Integra.Model.AttiClinici.Referti;
using valvivex.Integra.Model.AttiClinici.PrestazioniAggiuntive;
using valvivex.Integra.Model.AttiClinici.Vaccinazioni;
using valvivex.Integra.Model.CustomTypes;


namespace valvivex.Integra.Model.AttiClinici
{
    /// <summary>
    /// The numbering runs from PRESCRIZIONEFARMACEUTICA = 0 through NONSPECIFICATO = 27 to
    /// CARTELLACLINICA = 29. The default value is therefore PRESCRIZIONEFARMACEUTICA, not
    /// NONSPECIFICATO.
    /// </summary>
    public enum TipoDocumento
    {
        PRESCRIZIONEFARMACEUTICA,
        PRESCRIZIONESPECIALISTICA,
        PRESCRIZIONERICOVERO,
        REFERTOSPECIALISTICA,
        REFERTOLABORATORIO,
        REFERTORADIOLOGIA,
        REFERTOANATOMIAPATOLOGICA,
        REFERTOPRONTOSOCCORSO,
        REFERTOGENERICO,
        EROGAZIONEFARMACEUTICA,
        EROGAZIONESPECIALISTICA,
        ACCETTAZIONE, 
        LETTERADIMISSIONE,
        SDO,
        PRENOTAZIONE,
        ANNULLAMENTO,
        PS_EDS,
        PS_SSI,
        CERTIFICATOINPS,
        CERTIFICATOINAIL,
        CONSENSOASSENSOGENERALE,
        CONSENSOREVOCAGENERALE,
        CONSENSOPUNTUALERESTRIZIONE,
        ASSUNZIONERESPONSABILITA,
        VACCINAZIONE,
        BILANCIODISALUTE,
        PRESTAZIONEAGGIUNTIVA,
        NONSPECIFICATO,
        SCHEDADIABETE,
        CARTELLACLINICA
    }

    public enum StatoDocumento
    {
        /// <summary>
        /// The default value here is COMPLETATO (0); NONSPECIFICATO is 7.
        /// </summary>
        COMPLETATO, EROGATO, PRENOTATO, REFERTATO, ANNULLATO, ACCETTATO, OBSOLETO, NONSPECIFICATO
    }

    public enum LivelloRiservatezzaDocumento
    {
        /// <summary>
        /// The default value here is NORMALE (0).
        /// </summary>
        NORMALE, CONFIDENZIALE, STRETTAMENTECONFIDENZIALE, NONSPECIFICATO
    }
}
