using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta la rilevazione dei dati antropomentrici del paziente (Peso e Altezza).
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Antropometria : Entita.Identifiable
    {
        /// <summary>
        /// Data in cui è avvenuta la rilevazione dei valori riportati.
        /// </summary>
        [DataMember]
        public DateTime DataRilevazione { get; set; }

        /// <summary>
        /// Peso del paziente
        /// </summary>
        [DataMember]
        public float Peso { get; set; }

        /// <summary>
        /// Altezza del pazienete.
        /// </summary>
        [DataMember]
        public float Altezza { get; set; }
    }
}
