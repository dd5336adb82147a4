using valvivex.Integra.Model.CustomTypes;
using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Rappresenta le informazioni registrate per la terapia farmacologica finalizzata per il paziente.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class TerapiaFarmacologica : Entita.Identifiable
    {
        /// <summary>
        /// DataFine is not nullable; for a continuous therapy it stays at the default value and
        /// Continuativa marks the case.
        /// </summary>
        private DateTime _dataInizio;
        private DateTime _dataFine;
        private Farmaco _farmaco;
        private string _posologia;
        private string _annotazioni;

        /// <summary>
        /// data di inizio trattamento
        /// </summary>
        [DataMember]
        public DateTime DataInizio
        {
            get { return _dataInizio; }
            set { _dataInizio = value; }
        }

        /// <summary>
        /// data di fine trattamento
        /// </summary>
        [DataMember]
        public DateTime DataFine
        {
            get { return _dataFine; }
            set { _dataFine = value; }
        }

        /// <summary>
        /// farmaco utilizzato
        /// </summary>
        [DataMember]
        public Farmaco Farmaco
        {
            get { return _farmaco; }
            set { _farmaco = value; }
        }

        /// <summary>
        /// Posologia per il singolo farmaco (riportarla anche nel campo note)
        /// </summary>
        [DataMember]
        public string Posologia
        {
            get { return _posologia; }
            set { _posologia = value; }
        }

        /// <summary>
        /// annotazioni
        /// </summary>        
        [DataMember]
        public string Annotazioni
        {
            get { return _annotazioni; }
            set { _annotazioni = value; }
        }

        /// <summary>
        /// true se trattamento cronico (senza data fine)
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = true)]
        public bool Continuativa { get; set; }
    }
}
