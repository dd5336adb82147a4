using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Implementa una prescrizione.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Prescrizione : DocumentoClinico
    {
        /// <summary>
        /// Both are created in the constructor so a new prescription has an empty exemption and
        /// item list.
        /// </summary>
        private CustomTypes.Esenzione esenzione;
        /// <summary>
        /// The item list is typed on the abstract ItemPrescrizione; its collection type declares
        /// the concrete items as KnownType.
        /// </summary>
        private ItemPrescrizioneCollection listaItemPrescrizione;

        public Prescrizione()
        {
            esenzione = new CustomTypes.Esenzione();
            listaItemPrescrizione = new ItemPrescrizioneCollection();
        }

        #region DataProperty

        /// <summary>
        /// Informazioni riguardanti l'esenzione applicata.
        /// </summary>
        [DataMember(IsRequired = false)]
        public CustomTypes.Esenzione Esenzione { get => esenzione; set => esenzione = value; }

        /// <summary>
        /// Lista degli item della prescrizione.
        /// </summary>
        [DataMember]
        public ItemPrescrizioneCollection ListaItemPrescrizione { get => listaItemPrescrizione; set => listaItemPrescrizione = value; }

        /// <summary>
        /// informazione che indica che è a carico S.S.N. (false quando la ricetta è bianca o non coperta dal SSN)
        /// </summary>
        [DataMember]
        public bool SSN { get; set; }

        /// <summary>
        /// false: è autogenerata
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool Suggerita { get; set; }

        /// <summary>
        /// campo specifico della regione
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CampoRegionale { get; set; }

        /// <summary>
        /// campo ulteriore, NON specifico della regione
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CampoAltro { get; set; }

        /// <summary>
        /// Informazioni riguardanti la biffatura del reddito.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool BiffaturaReddito { get; set; }

        /// <summary>
        /// Informazioni riguardanti la biffatura dell'icona che specifica se il paziente è esente.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool BiffaturaNonEsente { get; set; }

        /// <summary>
        /// Valore che indica che vanno oscurati i dati anagrafici del soggetto
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool OscuraDatiAnagraficiSoggetto { get; set; }

        /// <summary>
        /// Campo per indicare particolari condizioni di appartenenza dell\'assistito previste al verso ricetta
        /// </summary>
        [DataMember(IsRequired = false)]
        public string TipoAssistitoRicetta { get; set; }

        #endregion

    }
}
