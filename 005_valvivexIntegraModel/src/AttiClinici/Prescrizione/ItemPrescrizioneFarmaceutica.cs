using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Rappresenta un item della prescrizione farmaceutica.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ItemPrescrizioneFarmaceutica : ItemPrescrizione
    {
        /// <summary>
        /// Created in the constructor, so a new item never has a null Farmaco unless one is set.
        /// </summary>
        private Farmaco farmaco;
        /// <summary>
        /// costruttore
        /// </summary>
        public ItemPrescrizioneFarmaceutica()
        {
            farmaco = new Farmaco();
        }

        /// <summary>
        /// Number of packs; not validated, so zero or negative values pass through.
        /// </summary>
        [DataMember()]
        public int Confezioni { get; set; }

        /// <summary>
        /// Farmaco prescritto.
        /// </summary>
        [DataMember()]
        public Farmaco Farmaco { get => farmaco; set => farmaco = value; }

        /// <summary>
        /// Nota AIFA
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NotaAIFA { get; set; }

        /// <summary>
        /// Descrizione della posologia somministrata per il farmaco.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Posologia { get; set; }

        /// <summary>
        /// Indicatore di essere prescrivibile. E' false quando l'equivalenza è obbligatoria (TRUE quando è 0 o 1)
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool NonSostituibile { get; set; }

        /// <summary>
        /// descrizione del motivo per cui non è sostituibile 
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MotivoNonSostituibile { get; set; }

        /// <summary>
        /// codice del motivo per cui non è sostituibile 
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CodiceMotivoNonSostituibile { get; set; }

        /// <summary>
        /// The boolean flags use EmitDefaultValue = true, so false is always written out, not
        /// omitted.
        /// </summary>
        [DataMember(IsRequired = false)]
        public GruppoEquivalenzaType GruppoEquivalenza { get; set; }

        /// <summary>
        /// DPC:true: farmaco in Distribuzione Per Conto
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool DPC { get; set; }

        /// <summary>
        /// Distribuzione diretta/Distribuzione per conto. Default= distribuzione diretta
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool DistribuzioneDiretta { get; set; }

        /// <summary>
        /// true implica piano terapeutico. 
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool PianoTerapeutico { get; set; }
    }
}
