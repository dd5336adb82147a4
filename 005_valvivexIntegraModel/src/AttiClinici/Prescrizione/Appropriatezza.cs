using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Appropriatezza prescrittiva
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Appropriatezza
    {
        /// <summary>
        /// All fields are optional strings with no validation; a null is simply left out of the
        /// contract.
        /// </summary>
        private string _apprPrescrittiva;
        private string _codPatologia;
        private string _condErogabilita;
        private string _desPatologia;
        private string _numeroNota;


        /// <summary>
        /// Parameterless constructor, kept alongside the full one, leaves every field null.
        /// </summary>
        public Appropriatezza()
        {
        }


        /// <summary>
        /// Costruttore.
        /// </summary>
        /// <param name="apprPrescrittiva"></param>
        /// <param name="codPatologia"></param>
        /// <param name="condErogabilita"></param>
        /// <param name="desPatologia"></param>
        /// <param name="numeroNota"></param>
        public Appropriatezza(string apprPrescrittiva, string codPatologia, string condErogabilita, string desPatologia, string numeroNota)
        {
            // Each argument is stored as given, with no checks; the order of assignments has no
            // effect.
            _numeroNota = numeroNota;
            _condErogabilita = condErogabilita;
            _apprPrescrittiva = apprPrescrittiva;
            _codPatologia = codPatologia;
            _desPatologia = desPatologia;
        }

        /// <summary>
        /// Appropriatezza prescrittiva
        /// </summary>
        [DataMember(IsRequired = false)]
        public string AppropriatezzaPrescrittiva
        {
            get { return _apprPrescrittiva; }
            set { _apprPrescrittiva = value; }
        }

        /// <summary>
        /// codice della patologia
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CodicePatologia
        {
            get { return _codPatologia; }
            set { _codPatologia = value; }
        }

        /// <summary>
        /// Condizione di erogabilità
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CondizioneErogabilita
        {
            get { return _condErogabilita; }
            set { _condErogabilita = value; }
        }

        /// <summary>
        /// Descrizione delle patologia
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DescrizionePatologia
        {
            get { return _desPatologia; }
            set { _desPatologia = value; }
        }

        /// <summary>
        /// Numero della nota di riferimento
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NumeroNota
        {
            get { return _numeroNota; }
            set { _numeroNota = value; }
        }

        /// <summary>
        /// Tipo di ambulatorio di erogazione da prescrivere
        /// N o NULL se non previsto, I se intramoenia, U se privato
        /// </summary>
        [DataMember(IsRequired = false)]
        public string TipoAmbulatorioErogazione { get; set; }

    }
}
