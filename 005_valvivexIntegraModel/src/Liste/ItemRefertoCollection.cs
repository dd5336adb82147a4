/*
 * An IntegraList of ItemReferto with a collection contract in the model's shared XML namespace.
 */
using valvivex.Integra.Model.AttiClinici.Referti;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Liste
{
    [CollectionDataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ItemRefertoCollection : IntegraList<ItemReferto> 
    {        
    }
}
