/*
 * A collection of ItemPrescrizione in the shared contract namespace. Its three KnownType entries
 * let the data contract serializer write and read those ItemPrescrizione subtypes as list
 * elements.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Liste
{
    [CollectionDataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneFarmaceutica))]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneSpecialistica))]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneRicovero))]
    public class ItemPrescrizioneCollection : IntegraList<valvivex.Integra.Model.AttiClinici.Prescrizione.ItemPrescrizione>
    {
    }
}
