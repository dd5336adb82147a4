/*
 * A code and description pair serialized as a data contract; the two-argument constructor stores
 * its arguments as given, without checks.
 */
using System.Runtime.Serialization;


namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class GruppoEquivalenzaType
    {
        /// <summary>
        /// Deserialization does not run constructors, so this one serves only code that builds an
        /// empty instance and fills it later.
        /// </summary>
        public GruppoEquivalenzaType() { }

        public GruppoEquivalenzaType(string codice, string descrizione)
        {
            _codice = codice;
            _descrizione = descrizione;
        }

        private string _codice;
        [DataMember]
        public string Codice
        {
            get { return _codice; }
            set { _codice = value; }
        }

        private string _descrizione;
        [DataMember]
        public string Descrizione
        {
            get { return _descrizione; }
            set { _descrizione = value; }
        }
    }
}
