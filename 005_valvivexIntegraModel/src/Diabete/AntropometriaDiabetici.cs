/*
 * Extends Antropometria with two float measures in the shared contract namespace; unset values
 * serialize as 0.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici.PatientSummary;

namespace valvivex.Integra.Model.Diabete
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class AntropometriaDiabetici : Antropometria
    {
        [DataMember]
        public float BMI { get; set; }

        [DataMember]
        public float CirconferenzaVita { get; set; }
    }
}
