using valvivex.Integra.Model.CustomTypes;
using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta una registrazione relativa ad un accertamento per il paziente.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Accertamento : Entita.Identifiable
    {
        /// <summary>
        /// No constructor, so Prestazione starts null, unlike the prescription and result items.
        /// </summary>
        private Prestazione prestazione;


        /// <summary>
        /// Prestazione a cui si riferisce 
        /// </summary>
        [DataMember]
        public Prestazione Prestazione { get => prestazione; set => prestazione = value; }

        /// <summary>
        /// Data in cui avviene la rilevazione.
        /// </summary>
        [DataMember]
        public DateTime DataRilevazione { get; set; }

        /// <summary>
        /// Esito dell'accertamento nella forma prevista e con testo libero.
        /// </summary>
        [DataMember]
        public string Esito { get; set; }

        /// <summary>
        /// Se specificato riporta se l'esito rientra o meno entro i limiti normali.
        /// </summary>
        [DataMember]
        public bool? EsitoNormale { get; set; }

        /// <summary>
        /// Rappresenta l'unità di misura utilizzata per l'esito.
        /// </summary>
        [DataMember]
        public string UnitaDiMisura { get; set; }

        /// <summary>
        /// Rappresenta i valori entro alla quale è compreso l'esito per essere valutato normale.
        /// </summary>
        [DataMember]
        public string ValoriNormali { get; set; }
    }
}
