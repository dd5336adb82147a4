/*
 * Data contract for a patient's gynaecological history, written after the base members in ordinal
 * name order: Contraccettivi, EtaMenarca, EtaMenopausa, NumeroAbortiSpontanei, NumeroFigli,
 * NumeroGravidanze, RitmoCiclo.
 */
using System.Collections.Generic;
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    /// <summary>
    /// Ages and counts stay at zero when the history does not give them.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AnamnesiGinecologica))]
    class AnamnesiGinecologica : Identifiable
    {
        /// <summary>
        /// Deserialization skips this constructor, so RitmoCiclo and Contraccettivi can still be
        /// null after reading.
        /// </summary>
        public AnamnesiGinecologica()
            : base()
        {
            this.RitmoCiclo = new IDCollection();
            this.Contraccettivi = new List<Contraccettivo>();
        }

				/// <summary>
				/// Each short holds at most 32767.
				/// </summary>
				[DataMember]
				public short EtaMenarca { get; set; }
				[DataMember]
				public short EtaMenopausa { get; set; }
				[DataMember]
				public IDCollection RitmoCiclo { get; set; }
				[DataMember]
				public List<Contraccettivo> Contraccettivi { get; set; }
				[DataMember]
				public short NumeroGravidanze { get; set; }
				[DataMember]
				public short NumeroFigli { get; set; }
				[DataMember]
				public short NumeroAbortiSpontanei { get; set; }
    }
}
