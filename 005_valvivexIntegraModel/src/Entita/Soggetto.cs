/*
 * Abstract base for subject types, adding an optional SlotCollection to Identifiable's IDs;
 * KnownType lets a Soggetto member hold Persona or Struttura.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Soggetti;


namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Persona))]
    [KnownType(typeof(Struttura))]
    public abstract class Soggetto : Identifiable
    {
        /// <summary>
        /// No constructor creates it, so Slots is null until assigned or read from XML.
        /// </summary>
        private SlotCollection slots;
        [DataMember(IsRequired = false)]
        public SlotCollection Slots
        {
            get { return slots; }
            set { slots = value; }
        }
    }
}
