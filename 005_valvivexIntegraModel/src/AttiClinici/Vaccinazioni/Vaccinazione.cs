/*
 * Holds a vaccination as a clinical document. It records the date, risk categories, the campaign,
 * the vaccine given and where it was supplied from, associated IDs, notes, dose, route, site and
 * completion of administration, and data for a missed dose or an adverse reaction. The coded
 * fields are ID collections. The constructor creates seven of them and an empty campaign; the
 * vaccine is left null. The DataContractSerializer skips the constructor, so after deserialization
 * these members exist only if they were present in the data. The code does not tie the missed-dose
 * flag to its reasons, or the reaction codes to their date.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.AttiClinici.Partecipanti;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.AttiClinici.Vaccinazioni
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Vaccinazione : DocumentoClinico
    {
        private IDCollection categoriaDiRischio;
        private CampagnaVaccinale campagna;
        private Vaccino vaccinoSomministrato;
        private IDCollection ppipAssociata;
        private IDCollection viaDiSomministrazione;
        private IDCollection sitoDiSomministrazione;
        private IDCollection completamentoSomministrazione;
        private IDCollection motivoMancataSomministrazione;
        private IDCollection reazioneAvversa;
        /// <summary>
        /// This date is nullable, so "no reaction date" is distinct from a real date.
        /// ReazioneAvversa holds the reaction codes separately.
        /// </summary>
        private DateTime? dataReazioneAvversa;

        /// <summary>
        /// Each coded field gets its own empty collection, so adding codes to one never affects
        /// another.
        /// </summary>
        public Vaccinazione() : base()
        {
            this.categoriaDiRischio = new IDCollection();
            this.ppipAssociata = new IDCollection();
            this.campagna = new CampagnaVaccinale();
            this.viaDiSomministrazione = new IDCollection();
            this.sitoDiSomministrazione = new IDCollection();
            this.completamentoSomministrazione = new IDCollection();
            this.motivoMancataSomministrazione = new IDCollection();
            this.reazioneAvversa = new IDCollection();
        }

        /// <summary>
        /// This is a non-nullable DateTime, so an unset date is DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 1)]
        public DateTime DataEffettuazione { get; set; }

        [DataMember(IsRequired = false, Order = 2)]
        public IDCollection CategoriaDiRischio
        {
            get { return this.categoriaDiRischio; }
            set { this.categoriaDiRischio = value; }
        }

        [DataMember(IsRequired = false, Order = 3)]
        public CampagnaVaccinale Campagna
        {
            get { return this.campagna; }
            set { this.campagna = value; }
        }

        /// <summary>
        /// EmitDefaultValue = true is also the default, so false is still written out.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true, Order = 4)]
        public bool VaccinoFornitoDaAUSL { get; set; }

        /// <summary>
        /// This member is not created by the constructor and stays null until it is assigned.
        /// </summary>
        [DataMember(IsRequired = false, Order = 5)]
        public Vaccino VaccinoSomministrato
        {
            get { return this.vaccinoSomministrato; }
            set { this.vaccinoSomministrato = value; }
        }

        [DataMember(IsRequired = false, Order = 6)]
        public IDCollection PPIPAssociata
        {
            get { return this.ppipAssociata; }
            set { this.ppipAssociata = value; }
        }

        [DataMember(IsRequired = false, Order = 7)]
        public string Note { get; set; }

        [DataMember(IsRequired = false, Order = 8)]
        public IDCollection ViaDiSomministrazione
        {
            get { return this.viaDiSomministrazione; }
            set { this.viaDiSomministrazione = value; }
        }

        [DataMember(IsRequired = false, Order = 9)]
        public IDCollection SitoDiSomministrazione
        {
            get { return this.sitoDiSomministrazione; }
            set { this.sitoDiSomministrazione = value; }
        }

        [DataMember(IsRequired = false, Order = 10)]
        public IDCollection CompletamentoSomministrazione
        {
            get { return this.completamentoSomministrazione; }
            set { this.completamentoSomministrazione = value; }
        }

        /// <summary>
        /// The dose is free text, not a number.
        /// </summary>
        [DataMember(IsRequired = false, Order = 11)]
        public string Dose { get; set; }

        /// <summary>
        /// Setting this to true neither clears the vaccine nor fills MotivoMancataSomministrazione;
        /// the two are set independently.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true, Order = 12)]
        public bool VaccinoNonSomministrato { get; set; }

        [DataMember(IsRequired = false, Order = 13)]
        public IDCollection MotivoMancataSomministrazione
        {
            get { return this.motivoMancataSomministrazione; }
            set { this.motivoMancataSomministrazione = value; }
        }

        [DataMember(IsRequired = false, Order = 14)]
        public IDCollection ReazioneAvversa
        {
            get { return this.reazioneAvversa; }
            set { this.reazioneAvversa = value; }
        }

        /// <summary>
        /// This shares Order 14 with ReazioneAvversa. The serializer breaks the tie by name, so
        /// DataReazioneAvversa is written before ReazioneAvversa.
        /// </summary>
        [DataMember(IsRequired = false, Order = 14)]
        public DateTime? DataReazioneAvversa
        {
            get { return this.dataReazioneAvversa; }
            set { this.dataReazioneAvversa = value; }
        }

    }
}
