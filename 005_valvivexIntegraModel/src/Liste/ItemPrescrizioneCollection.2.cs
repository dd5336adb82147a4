using System.Collections.Generic;
using System.Runtime.Serialization;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Liste
{
    /// <summary>
    /// Lista di item di prescrizione medica.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneFarmaceutica))]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneSpecialistica))]
    [KnownType(typeof(AttiClinici.Prescrizione.ItemPrescrizioneRicovero))]
    public class ItemPrescrizioneCollection : List<ItemPrescrizione>
    {
    }
}
