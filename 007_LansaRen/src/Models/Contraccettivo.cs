using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    /// <summary>
    /// A contraceptive, known only by its IDs.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(Contraccettivo))]
    class Contraccettivo : Identifiable
    {
    }
}
