/*
 * Data contract pairing a creation date with the prescribed item.
 */
using valvivex.Integra.Model.Entita;
using System;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    /// <summary>
    /// One drug prescribed, with the day it was prescribed.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(PrescrizioneFarmaceutica))]
    class PrescrizioneFarmaceutica : Identifiable
    {
				/// <summary>
				/// DateTime is not nullable, so an unset date is written as DateTime.MinValue
				/// rather than left out.
				/// </summary>
				[DataMember]
				public DateTime DataCreazione { get; set; }

				[DataMember]
				public ItemPrescrizioneFarmaceutica ElementoPrescritto { get; set; }
    }
}
