/*
 * Defines the common base for clinical acts and the document subclass whose known types cover
 * reports, certificates, prescriptions and patient summaries. AttoClinico gives each act a slot
 * list and a problem list. DocumentoClinico adds participants, creation date, type,
 * confidentiality and status, and works out the author from its participants.
 */
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.AttiClinici.CertificatiINAIL;
using valvivex.Integra.Model.AttiClinici.CertificatiINPS;
using valvivex.Integra.Model.CartellaClinica;
using valvivex.Integra.Model.AttiClinici.Referti;
using valvivex.Integra.Model.AttiClinici.Prescrizione;

namespace valvivex.Integra.Model.AttiClinici
{
	/// <summary>
	/// Identifica tutti gli oggetti che vengono registrati internamente all'Encounter (es. Observation, Interview, Assessment, MedicationPrescription, RadiologyOrder...)
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	[KnownType(typeof(valvivex.Integra.Model.AttiClinici.DocumentoClinico))]
    [KnownType(typeof(valvivex.Integra.Model.AttiClinici.EventoClinico))]
    [KnownType(typeof(Osservazione))]
    public abstract class AttoClinico : Entita.Identifiable
	{
		private SlotCollection slots;
		private ProblemiCollection problemi;

        /// <summary>
        /// Both collections start empty so callers can add to them at once. The data contract
        /// serializer does not run this constructor, so a deserialized act holds whatever the
        /// payload carried, and null if the member was absent.
        /// </summary>
        public AttoClinico()
        {
            this.slots = new SlotCollection();
            this.problemi = new ProblemiCollection();
        }

        [DataMember(IsRequired = false)]
		public SlotCollection Slots
		{
			get { return this.slots; }
			set { this.slots = value; }
		}

        [DataMember(IsRequired = false)]
        public ProblemiCollection Problemi
        {
            get { return this.problemi; }
            set { problemi = value; }
        }
    }

    /// <summary>
    /// Each KnownType names a document kind that may arrive where DocumentoClinico is declared. A
    /// new subclass sent that way must be listed here, or deserialization rejects it.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Referti.Referto))]
    [KnownType(typeof(valvivex.Integra.Model.AttiClinici.RefertoClinico))]
    [KnownType(typeof(valvivex.Integra.Model.AttiClinici.CertificatiINPS.CertificatoINPS))]
    [KnownType(typeof(valvivex.Integra.Model.AttiClinici.CertificatiINAIL.CertificatoINAIL))]
    [KnownType(typeof(CartellaClinica.PatientSummary))]
    [KnownType(typeof(Prescrizione.Prescrizione))]
    public class DocumentoClinico : AttoClinico
    {
        private PartecipantiCollection partecipanti;
        private DateTime dataCreazione;
        private TipoDocumento tipo;
        private LivelloRiservatezzaDocumento livelloRiservatezza;
        private StatoDocumento stato;

        /// <summary>
        /// Only the participant list is created here. Tipo, LivelloRiservatezza and Stato keep
        /// their enum's zero value, and DataCreazione stays DateTime.MinValue until set.
        /// </summary>
        public DocumentoClinico()
        {
            this.partecipanti = new PartecipantiCollection();
        }

        /// <summary>
        /// puntatore al documento nel repository documentale
        /// </summary>
        [DataMember]
        public ID DocumentoOriginale { get; set; }

        /// <summary>
        /// dati uuid del documento che va sostituito...
        /// </summary>
        [DataMember]
        public ID DocumentoDaSostituire { get; set; }

        [DataMember]
        public PartecipantiCollection Partecipanti
        {
            get { return this.partecipanti; }
            set { this.partecipanti = value; }
        }

        [DataMember]
        public DateTime DataCreazione
        {
            get { return this.dataCreazione; }
            set { this.dataCreazione = value; }
        }

        [DataMember]
        public TipoDocumento Tipo
        {
            get { return this.tipo; }
            set { this.tipo = value; }
        }

        [DataMember]
        public LivelloRiservatezzaDocumento LivelloRiservatezza
        {
            get { return this.livelloRiservatezza; }
            set { this.livelloRiservatezza = value; }
        }

        /// <summary>
        /// Indica lo stato di disponibilità di un documento nel database (es. valido, errato, mancante...)
        /// </summary>
        [DataMember]
        public StatoDocumento Stato
        {
            get { return stato; }
            set { stato = value; }
        }

        /// <summary>
        /// This is not a data member, so it is recomputed from Partecipanti on every read and is
        /// never serialized.
        /// </summary>
        public Soggetti.Persona Autore
        {
            get
            {
                // Takes the participant with the AUTORE role and returns null when there is none.
                // The cast below throws if that participant holds a subject of another type.
                Partecipanti.Partecipante autore = Partecipanti.GetParticipantbyRule(AttiClinici.Partecipanti.RuoloPartecipazione.AUTORE);
                if (autore == null)
                {
                    return null;
                }
                return (Soggetti.Persona)autore.Soggetto;
            }
        }

        [DataMember]
        public string Versione
        {
            get; set;
        }

        /// <summary>
        /// Enum.Parse matches member names case-sensitively, so "NONSPECIFICATO" sets Tipo to
        /// TipoDocumento.NONSPECIFICATO and returns it. An unknown name throws ArgumentException
        /// and null throws ArgumentNullException, and in both cases Tipo is left unchanged.
        /// </summary>
        public TipoDocumento ParseAndSetTipo(string tipoDocumento)
        {
            Tipo = (TipoDocumento)Enum.Parse(typeof(TipoDocumento), tipoDocumento);

            return Tipo;
        }

        /// <summary>
        /// Uses the same parse-then-assign as ParseAndSetTipo, so the property changes only when
        /// parsing succeeds.
        /// </summary>
        public LivelloRiservatezzaDocumento ParseAndSetLivelloRiservatezza(string livelloRiservatezzaDoc)
        {
            LivelloRiservatezza = (LivelloRiservatezzaDocumento)Enum.Parse(typeof(LivelloRiservatezzaDocumento), livelloRiservatezzaDoc);

            return LivelloRiservatezza;
        }
    }
}
