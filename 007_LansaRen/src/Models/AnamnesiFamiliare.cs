/*
 * Family-history entry for data-contract serialization, holding the relative's relationship codes,
 * a diagnosis text, a linked problem and whether it caused death.
 */
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [KnownType(typeof(AnamnesiFamiliare))]
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    class AnamnesiFamiliare : Identifiable
    {
        /// <summary>
        /// Parentela starts empty; deserialization does not run this constructor, so a deserialized
        /// object keeps whatever Parentela the data held, possibly null.
        /// </summary>
        public AnamnesiFamiliare():base()
        {
            Parentela = new IDCollection();
        }

        private IDCollection parentela;
        [DataMember]
        public IDCollection Parentela { get => parentela; set => parentela = value; }

        private string diagnosi;
        [DataMember]
        public string Diagnosi { get => diagnosi; set => diagnosi = value; }

        private Problema problema;
        [DataMember]
        public Problema Problema { get => problema; set => problema = value; }

        private bool causaMorte;
        [DataMember]
        public bool CausaMorte { get => causaMorte; set => causaMorte = value; }
    }
}
