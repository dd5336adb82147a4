using System.Runtime.Serialization;
using ModelEntity = valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta la sostanza ad azione allergica o farmaco.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Sostanza : ModelEntity.Identifiable  
    {       
    }
}
