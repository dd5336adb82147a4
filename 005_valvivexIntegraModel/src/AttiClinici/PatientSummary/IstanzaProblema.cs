using valvivex.Integra.Model.CustomTypes;
using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta un'istanza del singolo problema con i dettagli della registrazione.
    /// E' (un ProblemStructure con DocumentLocation opzionale)
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class IstanzaProblema : Entita.Identifiable
    {
        /// <summary>
        /// DataChiusura is a non-nullable DateTime, so an open problem shows DateTime.MinValue
        /// unless a value is set.
        /// </summary>
        private DateTime _dataInizio;

        private DateTime _dataFine;

        private Problema _problema;

        /// <summary>
        /// tempo di inizio
        /// </summary>        
        [DataMember]
        public DateTime DataInizio
        {
            get { return _dataInizio; }
            set { _dataInizio = value; }
        }

        /// <summary>
        /// tempo di fine
        /// </summary>        
        [DataMember]
        public DateTime DataChiusura
        {
            get { return _dataFine; }
            set { _dataFine = value; }
        }

        /// <summary>
        /// codifica problema
        /// </summary>        
        [DataMember]
        public Problema Problema
        {
            get { return _problema; }
            set { _problema = value; }
        }
    }
}
