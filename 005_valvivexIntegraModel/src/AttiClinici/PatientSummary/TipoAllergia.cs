using System.Runtime.Serialization;
using Entita = valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Indica il tipo di allergia (tipo Description)
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class TipoAllergia: Entita.Identifiable
    {       
    }
}
