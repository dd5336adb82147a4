/*
 * Extends Slot with campaign start and end dates. Both are non-nullable, so unset dates are
 * DateTime.MinValue, and nothing checks that the end follows the start.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.Vaccinazioni
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class CampagnaVaccinale : Slot
    {
        [DataMember(IsRequired = false, Order = 1)]
        public DateTime InizioCampagnaVaccinale { get; set; }

        [DataMember(IsRequired = false, Order = 2)]
        public DateTime FineCampagnaVaccinale { get; set; }
    }
}
