/*
 * Serializable data-contract record for a certificate, described only by its name and creation
 * timestamp plus the Identifiable members.
 */
using valvivex.Integra.Model.Entita;
using System;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AltroCertificato))]    
    class AltroCertificato : Identifiable
    {
				[DataMember]
				public DateTime DataCreazione { get; set; }
				[DataMember]
				public string NomeCertificato { get; set; }
    }
}
