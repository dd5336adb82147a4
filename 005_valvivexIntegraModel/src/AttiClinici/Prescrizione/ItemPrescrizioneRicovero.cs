using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Proposta di Ricovero
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ItemPrescrizioneRicovero : ItemPrescrizione
    {
        /// <summary>
        /// Descrizione/testo della richiesta. Ex: RICOVERO PER ESAME COLONSCOPIA
        /// </summary>
        [DataMember]
        public string TestoRichiesta { get; set; }

        /// <summary>
        /// Informazione riguardante il differimento della richiesta.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Differibilita Differibilita { get; set; }

    }
}
