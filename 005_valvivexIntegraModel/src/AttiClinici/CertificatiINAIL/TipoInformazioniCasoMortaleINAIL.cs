/*
 * Three death-case flags. Setting CasoMortale or DispostaAutopsia to true clears
 * NessunaDellePrecedenti, and setting NessunaDellePrecedenti to true clears both of the others.
 * Setting a flag to false clears nothing. CasoMortale and DispostaAutopsia can both be true at the
 * same time.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.CertificatiINAIL
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class TipoInformazioniCasoMortaleINAIL
    {
        private bool casoMortale;
        private bool dispostaAutopsia;
        private bool nessunaDellePrecedenti;

        [DataMember]
        public bool CasoMortale
        {
            get { return this.casoMortale; }
            set 
            { 
                this.casoMortale = value;
                if (value) this.nessunaDellePrecedenti = false;
            }
        }

        [DataMember]
        public bool DispostaAutopsia
        {
            get { return this.dispostaAutopsia; }
            set 
            { 
                this.dispostaAutopsia = value;
                if (value) this.nessunaDellePrecedenti = false;
            }
        }

        /// <summary>
        /// The serializer sets properties in alphabetical order. If incoming data marks all three
        /// flags true, this setter runs last, so the result is NessunaDellePrecedenti true and the
        /// other two false.
        /// </summary>
        [DataMember]
        public bool NessunaDellePrecedenti
        {
            get { return this.nessunaDellePrecedenti; }
            set 
            { 
                this.nessunaDellePrecedenti = value;
                if (value)
                {
                    this.casoMortale = false;
                    this.dispostaAutopsia = false;
                }
            }
        }
    }
}
