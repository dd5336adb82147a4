/*
 * A key/value string pair serialized as a data contract; SlotCollection matches slots by Chiave
 * regardless of case.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Slot
    {
        public Slot() { }

        /// <summary>
        /// Stores key and value as given, without checks.
        /// </summary>
        public Slot(string chiave, string valore)
        {
            _chiave = chiave;
            _valore = valore;
        }

        private string _chiave;
        [DataMember]
        public string Chiave
        {
            get { return _chiave; }
            set { _chiave = value; }
        }

        private string _valore;
        [DataMember]
        public string Valore
        {
            get { return _valore; }
            set { _valore = value; }
        }
    }
}
