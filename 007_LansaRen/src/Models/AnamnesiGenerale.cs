/*
 * Data contract with three coded items of a patient's general history, written after the base
 * members in ordinal name order: Istruzione, Professione, StatoCivile.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    /// <summary>
    /// Marital status, schooling and profession of the patient, each decoded from its table.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(AnamnesiGenerale))]
    class AnamnesiGenerale : Identifiable
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor when reading, so a collection
        /// absent from the input stays null there.
        /// </summary>
        public AnamnesiGenerale()
            : base()
        {
            this.StatoCivile = new IDCollection();
            this.Istruzione = new IDCollection();
            this.Professione = new IDCollection();
        }

				[DataMember]
				public IDCollection StatoCivile { get; set; }
				[DataMember]
				public IDCollection Istruzione { get; set; }
				[DataMember]
				public IDCollection Professione { get; set; }
    }
}
