/*
 * Serializable data-contract model for lifestyle habits that holds two coded collections, DatiFumo
 * and AttivitaFisica, alongside whatever members come from Identifiable.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;


namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AbitudiniVita))]    
    class AbitudiniVita : Identifiable
    {
        /// <summary>
        /// Both collections are created here, so a newly built instance can be filled without null
        /// checks.
        /// </summary>
        public AbitudiniVita()
            : base()
        {
            this.DatiFumo = new IDCollection();
            this.AttivitaFisica = new IDCollection();
        }

				[DataMember]
				public IDCollection DatiFumo { get; set; }
				[DataMember]
				public IDCollection AttivitaFisica { get; set; }
    }
}
