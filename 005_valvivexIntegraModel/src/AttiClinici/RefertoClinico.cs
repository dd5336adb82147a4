/*
 * Extends the clinical document with the report's body, kept as a single RTF string and serialized
 * as a data member.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class RefertoClinico : DocumentoClinico
    {
        string _TestoRefertoInRTF;

        [DataMember]
        public string TestoRefertoInRTF
        {
            get { return _TestoRefertoInRTF; }
            set { _TestoRefertoInRTF = value; }
        }
    }
}
