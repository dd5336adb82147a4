/*
 * A Persona subtype carrying DatiSceltaRevoca, Esenzioni, CodiceASLAppartenenza,
 * StatoIntegrazione, a Medico, Tipo, a Privato flag and Consensi. All of these are optional data
 * members.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Soggetti
{
    //nel modello è denominato TSAssistito  nel Wsdl invece TIAssistito, la classe h componente in logica  XDS medical summary
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Paziente : Persona
    {
        /// <summary>
        /// Only Esenzioni and DatiSceltaRevoca are created here, so Consensi and Medico start null.
        /// After deserialization, which skips constructors, any member absent from the XML is null
        /// or default, including these two.
        /// </summary>
        public Paziente()
        {
            //1.100707.1 inizializzazioni dell'oggetto
            esenzioni = new EsenzioniCollection();
            datiSceltaRevoca = new SceltaRevoca();
        }

        [DataMember(IsRequired = false)]
        public SceltaRevoca DatiSceltaRevoca
        {
            get { return datiSceltaRevoca; }
            set { datiSceltaRevoca = value; }
        }

        [DataMember(IsRequired = false)]
        public EsenzioniCollection Esenzioni
        {
            get { return esenzioni; }
            set { esenzioni = value; }
        }
        [DataMember(IsRequired = false)]
        public string CodiceASLAppartenenza
        {
            get { return codiceASLAppartenenza; }
            set { codiceASLAppartenenza = value; }
        }
        [DataMember(IsRequired = false)]
        public StatoIntegrazioneAssistito StatoIntegrazione
        {
            get { return statoIntegrazione; }
            set { statoIntegrazione = value; }
        }
        [DataMember(IsRequired = false)]
        public Medico Medico
        {
            get { return medico; }
            set { medico = value; }
        }
        /// <summary>
        /// EmitDefaultValue is true for Tipo and Privato, so both are written even when they hold
        /// their default values.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public TipoAssistito Tipo
        {
            get { return tipo; }
            set { tipo = value; }
        }

        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool Privato { get; set; }

        /// <summary>
        /// Consensi has no backing field and no constructor initialization. It is null until
        /// assigned, so callers must create it before adding to it.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ConsensiCollection Consensi { get; set; }

        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private EsenzioniCollection esenzioni;
        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private SceltaRevoca datiSceltaRevoca;
        //1.100708.1 inserito set/get
        private string codiceASLAppartenenza;
        //1.100708.1 inserito set/get
        private StatoIntegrazioneAssistito statoIntegrazione;
        //1.100708.1 inserito set/get
        private Medico medico;
        private TipoAssistito tipo;
    }
}
