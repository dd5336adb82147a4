/*
 * Holds a health-check record as a clinical document: a category, a title, associated IDs,
 * auxological measurements, a questionnaire, a normal-outcome flag, notes and conclusions,
 * serialized in Order 1 to 8. The constructor creates the ID collection, the measurement group and
 * the questionnaire list, so a new instance can be filled without null checks. The
 * DataContractSerializer does not run constructors, so a deserialized instance has these members
 * only if the incoming data contains them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;

namespace valvivex.Integra.Model.AttiClinici.BilanciDiSalute
{
    /// <summary>
    /// This is the same literal as Consts.IntegraModelNamespace; changing it on one type alone
    /// would move that type into a different XML namespace from the rest of the model.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class BilancioDiSalute : DocumentoClinico
    {
        private TipoCategoriaBilancioDiSalute categoria;
        private string titolo;
        private IDCollection ppipAssociata;
        private DatiAuxologia _datiAuxologici;
        private List<ItemQuestionario> questionario;
        private bool esitoNellaNorma;
        private string annotazioni;
        private string conclusioni;

        /// <summary>
        /// A setter can still replace any of these three with null afterwards.
        /// </summary>
        public BilancioDiSalute()
        {
            ppipAssociata = new IDCollection();
            _datiAuxologici = new DatiAuxologia();
            questionario = new List<ItemQuestionario>();
        }

        [DataMember(Order = 1)]
        public TipoCategoriaBilancioDiSalute Categoria
        {
            get { return categoria; }
            set { categoria = value; }
        }

        [DataMember(Order = 2)]
        public string Titolo
        {
            get { return titolo; }
            set { titolo = value; }
        }

        [DataMember(IsRequired = false, Order = 3)]
        public IDCollection PPIPAssociata
        {
            get { return ppipAssociata; }
            set { ppipAssociata = value; }
        }

        [DataMember(IsRequired = false, Order = 4)]
        public DatiAuxologia DatiAuxologici
        {
            get { return _datiAuxologici; }
            set { _datiAuxologici = value; }
        }

        [DataMember(Order=5)]
        public List<ItemQuestionario> Questionario
        {
            get { return questionario; }
            set { questionario = value; }
        }

        /// <summary>
        /// A plain bool starts as false, so a record whose outcome was never set is serialized as
        /// not within the norm.
        /// </summary>
        [DataMember(IsRequired = false, Order = 6)]
        public bool EsitoNellaNorma
        {
            get { return esitoNellaNorma; }
            set { esitoNellaNorma = value; }
        }

        [DataMember(IsRequired = false, Order = 7)]
        public string Annotazioni
        {
            get { return annotazioni; }
            set { annotazioni = value; }
        }

        [DataMember(IsRequired = false, Order = 8)]
        public string Conclusioni
        {
            get { return conclusioni; }
            set { conclusioni = value; }
        }
    }
}
