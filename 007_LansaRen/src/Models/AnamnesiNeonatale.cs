/*
 * Public serializable data-contract model for neonatal history that holds three coded collections,
 * Nascita, Parto and Allattamento, and the birth weight as a float.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AnamnesiNeonatale))]
    public class AnamnesiNeonatale : Identifiable
    {

        /// <summary>
        /// Only the three collections are initialized here, and PesoNascita stays at 0 until it is
        /// assigned.
        /// </summary>
        public AnamnesiNeonatale()
            : base()
        {
            this.Nascita = new IDCollection();
            this.Parto = new IDCollection();
            this.Allattamento = new IDCollection();
        }

				[DataMember]
            public IDCollection Nascita { get; set; }

				[DataMember]
            public IDCollection Parto { get; set; }

				[DataMember]
            public IDCollection Allattamento { get; set; }

				[DataMember]
				public float PesoNascita { get; set; }
    }
}
