/*
 * Holds a postal address for INPS certificates as optional strings. CAP and Civico are kept as
 * text, so leading zeros and non-numeric house numbers are kept.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.CertificatiINPS
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class IndirizzoINPS
    {
        [DataMember(IsRequired = false)]
        public string Comune { get; set; }

        [DataMember(IsRequired = false)]
        public string Provincia { get; set; }

        [DataMember(IsRequired = false)]
        public string CAP { get; set; }

        [DataMember(IsRequired = false)]
        public string Indirizzo { get; set; }

        [DataMember(IsRequired = false)]
        public string Civico { get; set; }

        [DataMember(IsRequired = false)]
        public string Nominativo { get; set; }
    }
}
