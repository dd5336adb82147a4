/*
 * Carries lifestyle data for a patient as a data contract with Identifiable's IDs; the advice
 * fields are free strings and smoking status is a plain int.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Diabete
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class AbitudiniVitaDiabetici : Identifiable
    {
        [DataMember]
        public int Fumatore { get; set; }

        [DataMember]
        public string ConsigliAlimentari { get; set; }

        [DataMember]
        public string PromozAttivitaFisica { get;set; }

        [DataMember]
        public string DisassefuazioneFumo { get; set; }

        [DataMember]
        public string ConsigliAlcool { get; set; }

        /// <summary>
        /// Members take the implicit values No = 0, Si = 1, Ex = 2; Fumatore is an int, so nothing
        /// converts it to or from this enum.
        /// </summary>
        public enum FumatoreType
        {
            No,
            Si,
            Ex
        }
    }
}
