/*
 * Holds an INAIL certificate as a clinical document. It records the nature of the certificate, the
 * issue date and place, the prognosis in days, the dates work was left and resumed, free-text
 * clinical sections, three severity flags, and two nested choice objects for the death case and
 * the patient type. The constructor creates those two choice objects and the issue place. Their
 * setters keep the choices consistent within each group. The members declare no Order, so the
 * DataContractSerializer writes the base members first and then these members alphabetically by
 * name.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.AttiClinici.Partecipanti;

namespace valvivex.Integra.Model.AttiClinici.CertificatiINAIL
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class CertificatoINAIL : DocumentoClinico
    {
        private TipoInformazioniCasoMortaleINAIL informazioniCasoMortale;
        private Comune luogoRilascio;
        private TipoPazienteINAIL tipoPaziente;
        private TipoNaturaCertificatoINAIL naturaCertificato;
        /// <summary>
        /// The dates are nullable, so an unknown date stays distinct from a real one.
        /// </summary>
        private DateTime? dataRilascio;
        /// <summary>
        /// The prognosis day count is stored on its own. It is 0 when unset and is not checked
        /// against DataAbbandonoLavoro or DataRipresaLavoro.
        /// </summary>
        private Int32 giorniPrognosi;
        private DateTime? dataAbbandonoLavoro;
        private DateTime? dataRipresaLavoro;
        private String sintesiEsameObiettivo;
        private String diagnosi;
        private String accertamentiPraticati;
        private String prescrizioni;
        private String esamiSpecialistici;
        private String altreAnnotazioni;
        /// <summary>
        /// These three flags default to false when they are never set.
        /// </summary>
        private bool presuntaInvaliditaPermanente;
        private bool prognosiRiservata;
        private bool pericoloDiVita;
        private String ricoveroPresso;
        private String postumiLesioniEOMalattie;
        private String osservazioniMedico;

        /// <summary>
        /// Only these three nested objects are created. naturaCertificato is left at its default,
        /// and deserialization skips this constructor.
        /// </summary>
        public CertificatoINAIL() : base()
        {
            this.informazioniCasoMortale = new TipoInformazioniCasoMortaleINAIL();
            this.luogoRilascio = new Comune();
            this.tipoPaziente = new TipoPazienteINAIL();
        }

        /// <summary>
        /// Because no Order is given, renaming a property changes where it appears in the
        /// serialized output as well as its element name.
        /// </summary>
        [DataMember]
        public TipoNaturaCertificatoINAIL NaturaCertificato
        {
            get { return this.naturaCertificato; }
            set { this.naturaCertificato = value; }
        }

        [DataMember]
        public DateTime? DataRilascio
        {
            get { return this.dataRilascio; }
            set { this.dataRilascio = value; }
        }

        /// <summary>
        /// This is a plain Int32, so nothing here prevents a negative value.
        /// </summary>
        [DataMember]
        public Int32 GiorniPrognosi
        {
            get { return this.giorniPrognosi; }
            set { this.giorniPrognosi = value; }
        }

        [DataMember]
        public DateTime? DataAbbandonoLavoro
        {
            get { return this.dataAbbandonoLavoro; }
            set { this.dataAbbandonoLavoro = value; }
        }

        [DataMember]
        public DateTime? DataRipresaLavoro
        {
            get { return this.dataRipresaLavoro; }
            set { this.dataRipresaLavoro = value; }
        }

        [DataMember]
        public String SintesiEsameObiettivo
        {
            get { return this.sintesiEsameObiettivo; }
            set { this.sintesiEsameObiettivo = value; }
        }

        [DataMember]
        public String Diagnosi
        {
            get { return this.diagnosi; }
            set { this.diagnosi = value; }
        }

        [DataMember]
        public String AccertamentiPraticati
        {
            get { return this.accertamentiPraticati; }
            set { this.accertamentiPraticati = value; }
        }

        [DataMember]
        public String Prescrizioni
        {
            get { return this.prescrizioni; }
            set { this.prescrizioni = value; }
        }

        [DataMember]
        public String EsamiSpecialistici
        {
            get { return this.esamiSpecialistici; }
            set { this.esamiSpecialistici = value; }
        }

        [DataMember]
        public String AltreAnnotazioni
        {
            get { return this.altreAnnotazioni; }
            set { this.altreAnnotazioni = value; }
        }

        [DataMember]
        public System.Boolean PresuntaInvaliditaPermanente
        {
            get { return this.presuntaInvaliditaPermanente; }
            set { this.presuntaInvaliditaPermanente = value; }
        }

        [DataMember]
        public System.Boolean PrognosiRiservata
        {
            get { return this.prognosiRiservata; }
            set { this.prognosiRiservata = value; }
        }

        [DataMember]
        public System.Boolean PericoloDiVita
        {
            get { return this.pericoloDiVita; }
            set { this.pericoloDiVita = value; }
        }

        [DataMember]
        public String RicoveroPresso
        {
            get { return this.ricoveroPresso; }
            set { this.ricoveroPresso = value; }
        }

        /// <summary>
        /// The setter accepts null, which removes the instance the constructor created.
        /// </summary>
        [DataMember]
        public TipoInformazioniCasoMortaleINAIL InformazioniCasoMortale
        {
            get { return this.informazioniCasoMortale; }
            set { this.informazioniCasoMortale = value; }
        }

        /// <summary>
        /// The constructor creates an empty Comune here, so the place exists but has no content
        /// until it is filled.
        /// </summary>
        [DataMember]
        public Comune LuogoRilascio
        {
            get { return this.luogoRilascio; }
            set { this.luogoRilascio = value; }
        }

        [DataMember]
        public String PostumiLesioniEOMalattie
        {
            get { return this.postumiLesioniEOMalattie; }
            set { this.postumiLesioniEOMalattie = value; }
        }

        /// <summary>
        /// Replacing this object skips the exclusivity that its own setters keep, because the new
        /// instance is taken as it is.
        /// </summary>
        [DataMember]
        public TipoPazienteINAIL TipoPaziente
        {
            get { return this.tipoPaziente; }
            set { this.tipoPaziente = value; }
        }

        [DataMember]
        public String OsservazioniMedico
        {
            get { return this.osservazioniMedico; }
            set { this.osservazioniMedico = value; }
        }
    }
}
