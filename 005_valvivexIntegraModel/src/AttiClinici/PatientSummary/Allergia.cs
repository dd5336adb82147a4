using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta l'informazione riguardante un'allergia
    /// E' ActivityIgeElement
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Allergia : Entita.Identifiable
    {
        /// <summary>
        /// No field is initialised, so Tipo and Sostanza are null until assigned.
        /// </summary>
        private TipoAllergia _tipo;

        private Sostanza _sostanza;

        private string _reazione;

        private string _annotazioni;

        /// <summary>
        /// tipo di allergia
        /// </summary>        
        [DataMember]
        public TipoAllergia Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        /// <summary>
        /// Dettaglio della sostanza allergica del paziente
        /// </summary>        
        [DataMember]
        public Sostanza Sostanza
        {
            get { return _sostanza; }
            set { _sostanza = value; }
        }

        /// <summary>
        /// gravita' della reazione allergica
        /// </summary>        
        [DataMember]
        public string Reazione
        {
            get { return _reazione; }
            set { _reazione = value; }
        }

        /// <summary>
        /// Annotazioni
        /// </summary>        
        [DataMember]
        public string Annotazioni
        {
            get { return _annotazioni; }
            set { _annotazioni = value; }
        }
    }
}
