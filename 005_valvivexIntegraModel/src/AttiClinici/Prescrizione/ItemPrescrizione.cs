using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Prescrizione
{
    /// <summary>
    /// Classe base astratta per la rappresentazione della prescrizione. 
    /// Le classi concrete che vengono derivate sono del tipo specialistica, farmaceutica e ricovero.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(ItemPrescrizioneFarmaceutica))]
    [KnownType(typeof(ItemPrescrizioneSpecialistica))]
    [KnownType(typeof(ItemPrescrizioneRicovero))]
    public abstract class ItemPrescrizione
    {

        /// <summary>
        /// Puntatore dall'elemento di prescrizione al problema che ne è motivazione.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Problema Problema { get; set; }

        /// <summary>
        /// Informazione relativa alla diagnosi, come descritta dal medico.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Diagnosi { get; set; }

        /// <summary>
        /// Informazione che indica se la diagnosi è richiesta. 
        /// Viene usato false quando la diagnosi non può comparire dalle prescrizioni generate (es. prescrizione dietetica).
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool? DiagnosiSuRicetta { get; set; }

        /// <summary>
        /// Informazione relativa all'impossibilità di somministrare una prescrizione.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool InibizioneDM { get; set; }

        /// <summary>
        /// Note del medico relative alla prescrizione.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Note { get; set; }

        /// <summary>
        /// A missing or null DiagnosiSuRicetta becomes true after deserialization, so only an
        /// explicit false survives the round trip. Because EmitDefaultValue is false, null is not
        /// written when sending.
        /// </summary>
        [OnDeserialized]
        void SetValuesOnDeserialized(StreamingContext context)
        {
            if (DiagnosiSuRicetta == null)
            {
                DiagnosiSuRicetta = true;
            }
        }

    }
}
