using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Soggetti
{
    //componetne in logica  XDS medical summary
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Struttura : Soggetto
    {
        /// <summary>
        /// The municipality starts as an empty Comune so that address mapping can set its fields
        /// directly.
        /// </summary>
        public Struttura()
        {
            //1.100707.1 inizializzazioni dell'oggetto
            comune = new Comune();
        }

        /// <summary>
        /// Name of the facility. It is the one member here that is required in the contract.
        /// </summary>
        [DataMember]
        public string Denominazione
        {
            get { return denominazione; }
            set { denominazione = value; }
        }
        [DataMember(IsRequired = false)]
        public Comune Comune
        {
            get { return comune; }
            set { comune = value; }
        }
        [DataMember(IsRequired = false)]
        public string Indirizzo
        {
            get { return indirizzo; }
            set { indirizzo = value; }
        }

        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private Comune comune;
        //1.100708.1 inserito set/get
        private string denominazione;
        //1.100708.1 nuovo campo per indicare l'indirizzo della struttura facoltativo
        private string indirizzo;
    }
}
