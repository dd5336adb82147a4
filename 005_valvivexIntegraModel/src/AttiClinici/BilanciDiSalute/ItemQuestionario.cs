/*
 * Pairs a control question with a list of expected answers, a list of given answers and associated
 * IDs. The answer types carry a text, and for answers also additional notes. Nothing here compares
 * the given answers with the expected ones. The lists start null until they are assigned.
 */
using System.Collections.Generic;
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.BilanciDiSalute
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ItemQuestionario
    {
        /// <summary>
        /// This is a public field rather than a property; DataMember still serializes it because it
        /// applies to fields too.
        /// </summary>
        [DataMember]
        public QuesitoControllo Domanda;

        /// <summary>
        /// Expected and given answers are both lists, so a question can have several of each.
        /// </summary>
        private List<RispostaControllo> rispostaAttesa;
        [DataMember(IsRequired = false)]
        public List<RispostaControllo> RispostaAttesa
        {
            get { return rispostaAttesa; }
            set { rispostaAttesa = value; }
        }

        private List<RispostaControllo> risposta;
        [DataMember(IsRequired = false)]
        public List<RispostaControllo> Risposta
        {
            get { return risposta; }
            set { risposta = value; }
        }

        private IDCollection ppipAssociata;
        [DataMember(IsRequired = false)]
        public IDCollection PPIPAssociata
        {
            get { return ppipAssociata; }
            set { ppipAssociata = value; }
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class QuesitoControllo : Identifiable
    {
        [DataMember]
        public string TestoQuesito { get; set; }
    }
    
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class RispostaControllo : Identifiable
    {
        [DataMember]
        public string TestoRisposta { get; set; }
        [DataMember]
        public string NoteAggiuntive { get; set; }
    }
}
