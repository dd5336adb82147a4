/*
 * Data-contract subclass of Vaccinazione with no added members, declared as its own known type.
 */
using valvivex.Integra.Model.AttiClinici.Vaccinazioni;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Vaccinaz))]
    public class Vaccinaz : Vaccinazione
    {
        public Vaccinaz() { }
    }
}
