using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta la rilevazione della pressione di sistema per il paziente. 
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Pressione : Entita.Identifiable
    {
        /// <summary>
        /// Data della rilevazione.
        /// </summary>
        [DataMember]
        public DateTime DataRilevazione { get; set; }

        /// <summary>
        /// Valore della diastolica.
        /// </summary>
        [DataMember]
        public short Diastolica { get; set; }

        /// <summary>
        /// Valore della sistolica.
        /// </summary>
        [DataMember]
        public short Sistolica { get; set; }
    }
}
