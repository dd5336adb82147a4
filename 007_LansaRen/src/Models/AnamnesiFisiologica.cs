/*
 * Serializable data-contract model for physiological history that groups eight coded attributes,
 * each kept as its own IDCollection. These are GruppoSanguigno, StrutturaScheletrica,
 * CapacitaMotoria, Appetito, Alvo, Diuresi, Digestione and Sonno.
 */
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.CustomTypes;
using LansaRen.DALVenere;
using System.Runtime.Serialization;


namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AnamnesiFisiologica))]
    class AnamnesiFisiologica : Identifiable
    {
        /// <summary>
        /// Every collection is allocated up front so callers can add entries directly.
        /// DataContractSerializer does not run constructors when deserializing, so any member
        /// missing from the payload stays null on a deserialized instance.
        /// </summary>
        public AnamnesiFisiologica()
            : base()
        {
            this.GruppoSanguigno = new IDCollection();
            this.StrutturaScheletrica = new IDCollection();
            this.CapacitaMotoria = new IDCollection();
            this.Appetito = new IDCollection();
            this.Alvo = new IDCollection();
            this.Diuresi = new IDCollection();
            this.Digestione = new IDCollection();
            this.Sonno = new IDCollection();
        }

				[DataMember]
				public IDCollection GruppoSanguigno { get; set; }
        
				[DataMember]
				public IDCollection StrutturaScheletrica { get; set; }
        
				[DataMember]
				public IDCollection CapacitaMotoria { get; set; }

				[DataMember]
				public IDCollection Appetito { get; set; }

				[DataMember]
				public IDCollection Alvo { get; set; }

				[DataMember]
				public IDCollection Diuresi { get; set; }

				[DataMember]
				public IDCollection Digestione { get; set; }

				[DataMember]
				public IDCollection Sonno { get; set; }
    }
}
