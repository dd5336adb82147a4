/*
 * A serializable settings object carrying a SlotCollection that the constructor creates empty. The
 * Slots property is virtual so subclasses can override it.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Settings
    {
        //1.100709.1 inserito set/get ed inizializzato tramite il costruttore
        private SlotCollection slots;

        public Settings()
        {
            //1.100709.1 inizializzazioni dell'oggetto
            slots = new SlotCollection();
        }

        /// <summary>
        /// The serializer does not run the constructor, so Slots is null after reading XML that
        /// lacks it.
        /// </summary>
        [DataMember]
        public virtual SlotCollection Slots
        {
            get { return slots; }
            set { slots = value; }
        }

    }
}
