/*
 * Models growth and vital-sign data. RilevazioneAuxologica is one reading: a date, a textual value
 * and a unit. DatiAuxologia groups nine optional readings, each held as its own object.
 * Percentiles and BMI are stored as separate readings, and nothing here computes them from weight,
 * height or head circumference. The value is a string, so its numeric format and its unit are
 * neither parsed nor checked here.
 */
using System;
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.BilanciDiSalute
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class RilevazioneAuxologica : Identifiable
    {
        /// <summary>
        /// This is a non-nullable DateTime, so a reading whose date was never set carries
        /// DateTime.MinValue rather than no date.
        /// </summary>
        private DateTime data;
        /// <summary>
        /// The value is kept as text, so it is stored exactly as the caller supplies it.
        /// </summary>
        private string valore;
        private string um;

        [DataMember(IsRequired = false, Order = 1)]
        public DateTime Data
        {
            get { return data; }
            set { data = value; }
        }
        [DataMember(IsRequired = false, Order = 2)]
        public string Valore
        {
            get { return valore; }
            set { valore = value; }
        }
        [DataMember(IsRequired = false, Order = 3)]
        public string UM
        {
            get { return um; }
            set { um = value; }
        }
    }

    /// <summary>
    /// None of the nine fields is created here. Even after BilancioDiSalute creates an instance,
    /// each reading stays null until it is assigned.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class DatiAuxologia
    {
        private RilevazioneAuxologica _peso;
        private RilevazioneAuxologica _percentilePeso;
        private RilevazioneAuxologica _altezza;
        private RilevazioneAuxologica _percentileAltezza;
        /// <summary>
        /// This field backs CirconferenzaCranica, and _percentileCc backs its percentile.
        /// </summary>
        private RilevazioneAuxologica _cc;
        private RilevazioneAuxologica _percentileCc;
        /// <summary>
        /// BMI is stored as given and is not derived from Peso and Altezza, so it can disagree with
        /// them.
        /// </summary>
        private RilevazioneAuxologica _bmi;
        private RilevazioneAuxologica _paSistolica;
        private RilevazioneAuxologica _paDiastolica;

        [DataMember(IsRequired = false, Order = 1)]
        public RilevazioneAuxologica Peso
        {
            get { return _peso; }
            set { _peso = value; }
        }
        [DataMember(IsRequired = false, Order = 2)]
        public RilevazioneAuxologica PercentilePeso
        {
            get { return _percentilePeso; }
            set { _percentilePeso = value; }
        }
        [DataMember(IsRequired = false, Order = 3)]
        public RilevazioneAuxologica Altezza
        {
            get { return _altezza; }
            set { _altezza = value; }
        }
        [DataMember(IsRequired = false, Order = 4)]
        public RilevazioneAuxologica PercentileAltezza
        {
            get { return _percentileAltezza; }
            set { _percentileAltezza = value; }
        }

        [DataMember(IsRequired = false, Order = 5)]
        public RilevazioneAuxologica CirconferenzaCranica
        {
            get { return _cc; }
            set { _cc = value; }
        }
        [DataMember(IsRequired = false, Order = 6)]
        public RilevazioneAuxologica PercentileCirconferenzaCranica
        {
            get { return _percentileCc; }
            set { _percentileCc = value; }
        }

        [DataMember(IsRequired = false, Order = 7)]
        public RilevazioneAuxologica BMI
        {
            get { return _bmi; }
            set { _bmi = value; }
        }

        /// <summary>
        /// Systolic and diastolic pressure are separate readings, each with its own date and unit.
        /// </summary>
        [DataMember(IsRequired = false, Order = 8)]
        public RilevazioneAuxologica PressioneSistolica
        {
            get { return _paSistolica; }
            set { _paSistolica = value; }
        }

        [DataMember(IsRequired = false, Order = 9)]
        public RilevazioneAuxologica PressioneDiastolica
        {
            get { return _paDiastolica; }
            set { _paDiastolica = value; }
        }
    }
}
