using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Implementa un item della prescrizione specialistica.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ItemPrescrizioneSpecialistica : ItemPrescrizione
    {
        /// <summary>
        /// Created in the constructor, so Prestazione starts non-null.
        /// </summary>
        private Prestazione prestazione;

        /// <summary>
        /// Costruttore
        /// </summary>
        public ItemPrescrizioneSpecialistica()
        {
            prestazione = new Prestazione();
        }

        /// <summary>
        /// Informazioni riguardanti l'appropriatezza clinica.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Appropriatezza Appropriatezza { get; set; }

        /// <summary>
        /// Informazione riguardante il differimento relativ alla prestazione.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Differibilita Differibilita { get; set; }

        /// <summary>
        /// Descrizione delle indicazioni ricevute per quanto riguarda cicli o sedute.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string IndicazioneCicliSedute { get; set; }

        /// <summary>
        /// Numero di prestazioni richieste (eventuali cicli o sedute).
        /// </summary>
        [DataMember]
        public int NumeroPrestazioni { get; set; }

        /// <summary>
        /// Prestazione del servizio di specialistica da prescrivere
        /// </summary>
        [DataMember]
        public Prestazione Prestazione { get => prestazione; set => prestazione = value; }

        /// <summary>
        /// Tipo di accesso richiesto per la prestazione.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string TipoAccesso { get; set; }
    }
}
