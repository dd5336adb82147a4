/*
 * Defines the ID data contract, a code tagged with the name of the coding system it belongs to
 * plus an optional display text, and CodeSystemName, a set of string constants for that system
 * name. IDCollection keys its entries on CodeSystemName, so these strings decide which IDs replace
 * one another: two IDs with the same system string cannot both stay in one collection. Comparisons
 * are plain string equality, so case and spelling must match exactly.
 */
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class ID
    {
        public ID() { }

        /// <summary>
        /// Chains to the three-argument constructor with a null display name, whereas
        /// Identifiable.AddID(code, system) passes an empty string, so the two paths give different
        /// DisplayName values.
        /// </summary>
        public ID(string code, string codeSystemName)
            : this(code, codeSystemName, null)
        {
        }

        public ID(string code, string codeSystemName, string displayName)
        {
            _code = code;
            _codeSystemName = codeSystemName;
            _displayName = displayName;
        }

        private string _code;
        /// <summary>
        /// IsRequired = false is also the default, so Code, like the other members, may be absent
        /// from incoming XML and then stays null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _codeSystemName;
        /// <summary>
        /// CodeSystemName is the key used by IDCollection.Add and GetIDbyCodeSystem; a null value
        /// still equals another null in those comparisons.
        /// </summary>
        [DataMember]
        public string CodeSystemName
        {
            get { return _codeSystemName; }
            set { _codeSystemName = value; }
        }

        private string _displayName;
        [DataMember(IsRequired = false)]
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
    }

    /// <summary>
    /// Static readonly rather than const, so callers read the values from this assembly at run time
    /// instead of copying them in at compile time.
    /// </summary>
    public static class CodeSystemName
    {
        /// <summary>
        /// NONSPECIFICATO and UNCODEDINFO are ordinary values here; the shown code treats neither
        /// specially.
        /// </summary>
        public static readonly string NONSPECIFICATO = "NONSPECIFICATO";
        public static readonly string UNCODEDINFO = "UNCODEDINFO";
        public static readonly string ISTATCOMUNI = "ISTATCOMUNI";
        public static readonly string ISTATCITTADINANZA = "ISTATCITTADINANZA";
        public static readonly string ICD9CM = "ICD9CM";
        public static readonly string ATC = "ATC";
        public static readonly string AIC = "AIC";
        public static readonly string MEFCF = "MEFCF";
        public static readonly string STP = "STP";
        public static readonly string ENI = "ENI";
        public static readonly string TESSERATEAM = "TESSERATEAM";
        public static readonly string ANAGRAFICAREGIONALEOPERATORI = "ANAGRAFICAREGIONALEOPERATORI";
        public static readonly string ANAGRAFICAREGIONALEPERSONE = "ANAGRAFICAREGIONALEPERSONE";
        public static readonly string NUMEROREGIONALEMEDICO = "NUMEROREGIONALEMEDICO";
        public static readonly string CODICEOMMEDICO = "CODICEOMMEDICO";
        public static readonly string TIPOLOGIAMEDICO = "TIPOLOGIAMEDICO";
        public static readonly string ANAGRAFICAPAZIENTISSN = "ANAGRAFICAPAZIENTISSN";
        public static readonly string CODICEINTERNOAPPLICATIVOCC = "CODICEINTERNOAPPLICATIVOCC";
        public static readonly string NOSOLOGICODIAGNOSI = "NOSOLOGICODIAGNOSI";
        public static readonly string IUD = "IUD";
        public static readonly string IDRICETTAMEF = "IDRICETTAMEF";
        public static readonly string PROTOCOLLOSAC = "PROTOCOLLOSAC";
        public static readonly string PROTOCOLLOSACRETT = "PROTOCOLLOSACRETT";
        public static readonly string NRE = "NRE";
        public static readonly string CODICEAUTENTICAZIONESAC = "CODICEAUTENTICAZIONESAC";
        public static readonly string BARCODERICETTA = "BARCODERICETTA";
        /// <summary>
        /// Field name and value differ: UUID stores "GUID", so XML and lookups carry "GUID", not
        /// "UUID".
        /// </summary>
        public static readonly string UUID = "GUID";
        public static readonly string MASTERPATIENTINDEX = "MASTERPATIENTINDEX";
        public static readonly string TABELLASTUPEFACENTI = "TABELLASTUPEFACENTI";
        public static readonly string PUC = "PUC";
        public static readonly string PUC_PRERETTIFICA = "PUC_PRERETTIFICA";
        public static readonly string PUC_ANNULLAMENTO = "PUC_ANNULLAMENTO";
        /// <summary>
        /// Same pattern for LIFEUID, LIFEPATIENTUID and LIFEINSTITUTIONUID, whose values end in ID
        /// rather than UID; only the values take part in comparisons.
        /// </summary>
        public static readonly string LIFEUID = "LIFEID";
        public static readonly string AGENDAID = "AGENDAID";
        public static readonly string LIFEPATIENTNUMBER = "LIFEPATIENTNUMBER";
        public static readonly string LIFEINSTITUTIONNUMBER = "LIFEINSTITUTIONNUMBER";
        public static readonly string LIFEPATIENTUID = "LIFEPATIENTID";
        public static readonly string LIFEINSTITUTIONUID = "LIFEINSTITUTIONID";
        public static readonly string CATALOGOREGIONALEPRESTAZIONI = "CATALOGOREGIONALEPRESTAZIONI";
        public static readonly string NOMENCLATORENAZIONALEPRESTAZIONI = "NOMENCLATORENAZIONALEPRESTAZIONI";
        public static readonly string CATALOGOREGIONALEBRANCHE = "CATALOGOREGIONALEBRANCHE";
        public static readonly string CATALOGONAZIONALEBRANCHE = "CATALOGONAZIONALEBRANCHE";
        public static readonly string PACCHETTOPRESTAZIONI = "PACCHETTOPRESTAZIONI";
        public static readonly string CATALOGOREGIONALEESENZIONI = "CATALOGOREGIONALEESENZIONI";
        public static readonly string CODIFICAREGIONALEESENZIONI = "CODIFICAREGIONALEESENZIONI";
        public static readonly string CATALOGONAZIONALEESENZIONI = "CATALOGONAZIONALEESENZIONI";
        public static readonly string CATALOGOREGIONALECATEGORIEDIRISCHIO = "CATALOGOREGIONALECATEGORIEDIRISCHIO";
        public static readonly string CATALOGOREGIONALETIPOVACCINO = "CATALOGOREGIONALETIPOVACCINO";
        public static readonly string CATALOGOREGIONALETIPOLOGIAVACCINO = "CATALOGOREGIONALETIPOLOGIAVACCINO";
        public static readonly string CATALOGOREGIONALEVIADISOMMINISTRAZIONE = "CATALOGOREGIONALEVIADISOMMINISTRAZIONE";
        public static readonly string CATALOGOREGIONALESITODISOMMINISTRAZIONE = "CATALOGOREGIONALESITODISOMMINISTRAZIONE";
        public static readonly string CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE = "CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE";
    }
}
