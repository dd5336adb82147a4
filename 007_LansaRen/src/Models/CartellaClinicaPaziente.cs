/*
 * Data contract that groups a patient's clinical acts into nineteen AttoClinicoCollection
 * sections, each a DataMember written after the members of DocumentoClinico. No constructor sets
 * them, so every section is null until it is assigned in code or read from input that contains it.
 */
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    /// <summary>
    /// The patient's complete clinical record, one section per part of the practice's diary.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(CartellaClinicaPaziente))]
    class CartellaClinicaPaziente : DocumentoClinico
    {
				/// <summary>
				/// The serializer writes these members, and expects them when reading, in ordinal
				/// alphabetical order rather than in the order declared here, so AbitudiniDiVita,
				/// Accertamenti and Allergie come first and Visite comes last.
				/// </summary>
				[DataMember]
				public AttoClinicoCollection AnamnesiGenerale { get; set; }
				[DataMember]
				public AttoClinicoCollection AnamnesiFisiologica { get; set; }
				[DataMember]
				public AttoClinicoCollection AbitudiniDiVita { get; set; }
				[DataMember]
				public AttoClinicoCollection AnamnesiNeonatale { get; set; }
				[DataMember]
				public AttoClinicoCollection AnamnesiGinecologica { get; set; }
				[DataMember]
				public AttoClinicoCollection Allergie { get; set; }
				[DataMember]
				public AttoClinicoCollection ListaProblemi { get; set; }
				[DataMember]
				public AttoClinicoCollection Accertamenti { get; set; }
				[DataMember]
				public AttoClinicoCollection FarmacoTerapie { get; set; }
				[DataMember]
				public AttoClinicoCollection Monitoraggio { get; set; }
				[DataMember]
				public AttoClinicoCollection Vaccinazioni { get; set; }
				[DataMember]
				public AttoClinicoCollection Visite { get; set; }
				[DataMember]
				public AttoClinicoCollection PrescrizioniFarmaceutiche { get; set; }
				[DataMember]
				public AttoClinicoCollection PrescrizioniSpecialistiche { get; set; }
				[DataMember]
				public AttoClinicoCollection PrescrizioniLibere { get; set; }
				[DataMember]
				public AttoClinicoCollection PrestazioniExtra { get; set; }
				/// <summary>
				/// In that order CertificatiINAIL comes before CertificatiINPS, the reverse of
				/// their declared order.
				/// </summary>
				[DataMember]
				public AttoClinicoCollection CertificatiINPS { get; set; }
				[DataMember]
				public AttoClinicoCollection CertificatiINAIL { get; set; }
				[DataMember]
				public AttoClinicoCollection AltriCertificati { get; set; }
    }
}
