/*
 * A serializable key/value pair, with Chiave as the key and Valore as the value, used as one entry
 * in message and error collections.
 */
using System.Runtime.Serialization;

namespace valvivex.it.AIS.Connector.Model
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Slot
    {
        /// <summary>
        /// The parameterless form lets callers create a slot and set both properties afterwards.
        /// </summary>
        public Slot()
        {

        }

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
