/*
 * Holds an INPS sickness certificate as a clinical document. It records the illness start, a
 * prognosis date together with a separate day count, the certificate type, an on-shift flag, a
 * coded and a textual diagnosis, and notes. It also has optional nullable flags, benefits and
 * visit-type text, and two addresses for the usual residence and the place where the patient can
 * be reached. There is no constructor, so the diagnosis code and both addresses start as null.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.AttiClinici.Partecipanti;

namespace valvivex.Integra.Model.AttiClinici.CertificatiINPS
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class CertificatoINPS : DocumentoClinico
    {
        private DateTime? ammalatoDal;
        /// <summary>
        /// Prognosi is a date, while GiorniPrognosi is a separate count. Neither is computed from
        /// the other or from AmmalatoDal.
        /// </summary>
        private DateTime? prognosi;
        /// <summary>
        /// The explicit 0 matches the default for int. It only makes the starting value visible.
        /// </summary>
        private int giorniPrognosi = 0;
        private TipoCertificatoINPS tipoCertificato;
        private bool malattiaInTurno;
        private ID codiceNosologicoDiagnosi;
        private string diagnosi;
        private string annotazioni;

        [DataMember]
        public DateTime? AmmalatoDal
        {
            get { return ammalatoDal; }
            set { ammalatoDal = value; }
        }
        [DataMember]
        public DateTime? Prognosi
        {
            get { return prognosi; }
            set { prognosi = value; }
        }
        [DataMember]
        public int GiorniPrognosi
        {
            get { return giorniPrognosi; }
            set { giorniPrognosi = value; }
        }
        [DataMember]
        public TipoCertificatoINPS TipoCertificato
        {
            get { return tipoCertificato; }
            set { tipoCertificato = value; }
        }
        [DataMember]
        public bool MalattiaInTurno
        {
            get { return malattiaInTurno; }
            set { malattiaInTurno = value; }
        }
        [DataMember]
        public ID CodiceNosologicoDiagnosi
        {
            get { return codiceNosologicoDiagnosi; }
            set { codiceNosologicoDiagnosi = value; }
        }
        [DataMember]
        public string Diagnosi
        {
            get { return diagnosi; }
            set { diagnosi = value; }
        }
        [DataMember]
        public string Annotazioni
        {
            get { return annotazioni; }
            set { annotazioni = value; }
        }
        /// <summary>
        /// A bool? keeps "not stated" separate from false. Since EmitDefaultValue is left true, a
        /// null value is still written, as a nil element.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool? GiornataLavorata { get; set; }

        [DataMember(IsRequired = false)]
        public bool? Trauma { get; set; }

        [DataMember(IsRequired = false)]
        public string Agevolazioni { get; set; }

        [DataMember(IsRequired = false)]
        public string TipoVisita { get; set; }

        /// <summary>
        /// Both addresses use the same type but hold separate instances, so either one can be left
        /// null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public IndirizzoINPS DomicilioAbituale { get; set; }

        [DataMember(IsRequired = false)]
        public IndirizzoINPS Reperibilita { get; set; }
    }
}
