/*
 * Serializable data-contract record that pairs a creation timestamp with a single prescribed
 * specialist item.
 */
using valvivex.Integra.Model.Entita;
using System;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(PrescrizioneSpecialistica))]
    class PrescrizioneSpecialistica: Identifiable
    {
				[DataMember]
				public DateTime DataCreazione { get; set; }

				/// <summary>
				/// No constructor sets this member, so it is null until a caller assigns it.
				/// </summary>
				[DataMember]
				public ItemPrescrizioneSpecialistica ElementoPrescritto { get; set; }
    }
}
