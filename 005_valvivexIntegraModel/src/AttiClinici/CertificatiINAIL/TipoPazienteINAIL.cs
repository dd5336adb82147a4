/*
 * Patient-type flags. Altro excludes InvalidoCivile and PensionatoINPS, but those two can be true
 * together. Only setting a flag to true clears others: for example, PensionatoINPS=true followed
 * by Altro=true leaves PensionatoINPS false.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.CertificatiINAIL
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class TipoPazienteINAIL
    {
        private bool invalidoCivile;
        private bool pensionatoINPS;
        private bool altro;

        [DataMember]
        public bool InvalidoCivile
        {
            get { return this.invalidoCivile; }
            set 
            { 
                this.invalidoCivile = value; 
                if (value) this.altro = false;
            }
        }

        [DataMember]
        public bool PensionatoINPS
        {
            get { return this.pensionatoINPS; }
            set 
            { 
                this.pensionatoINPS = value;
                if (value) this.altro = false;
            }
        }

        /// <summary>
        /// During deserialization Altro is set first, by alphabetical order, so a later true
        /// InvalidoCivile or PensionatoINPS clears it.
        /// </summary>
        [DataMember]
        public bool Altro
        {
            get { return this.altro; }
            set 
            {
                this.altro = value;
                if (value)
                {
                    this.invalidoCivile = false;
                    this.pensionatoINPS = false;
                }
            }
        }
    }
}
