/*
 * Wraps a DatiCollection as one serializable observation; the constructor creates the list, but
 * deserialization skips constructors, so Dati is null when the XML omits it.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Diabete
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class OsservazioneDiabetica
    {
        public OsservazioneDiabetica()
        {
            _dati = new DatiCollection();
        }
        DatiCollection _dati;
        [DataMember]
        public DatiCollection Dati
        {
            get { return _dati; }
            set { _dati = value; }
        }
    }
}
