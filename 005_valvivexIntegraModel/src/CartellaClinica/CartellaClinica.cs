using valvivex.Integra.Model;
using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.CartellaClinica
{
    //componetne in logica XDS medical summary
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class CartellaClinica : valvivex.Integra.Model.Entita.Identifiable
    {
        //1.100716.1 inserito set/get ed inizializzato tramite il costruttore
        private AttoClinicoCollection atticlinici;
        //1.100716.1 inserito set/get ed inizializzato tramite il costruttore
        private SlotCollection slots;

        /// <summary>
        /// Both collections are created here so a new record never exposes null lists;
        /// deserialization may still replace them with null when the element is absent.
        /// </summary>
        public CartellaClinica()
        {
            //1.100716.1 inizializzazioni dell'oggetto
            atticlinici = new AttoClinicoCollection();
            slots = new SlotCollection();
        }

        [DataMember]
        public AttoClinicoCollection AttiClinici
        {
            get { return atticlinici; }
            set { atticlinici = value; }
        }
        /// <summary>
        /// Not required, so XML without a Slots element still deserializes; Slots may then be null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public SlotCollection Slots
        {
            get { return slots; }
            set { slots = value; }
        }
    }
}
