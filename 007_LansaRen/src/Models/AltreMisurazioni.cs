/*
 * Serializable data-contract record for one measurement taken at DataRilevazione, with heart rate
 * as a 16-bit integer and waist circumference as a float.
 */
using valvivex.Integra.Model.Entita;
using System;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AltreMisurazioni))]
    class AltreMisurazioni: Identifiable
    {
				[DataMember]
				public DateTime DataRilevazione { get; set; }
				[DataMember]
				public Int16 FrequenzaCardiaca { get; set; }
				[DataMember]
				public float CirconferenzaVita { get; set; }
    }
}
