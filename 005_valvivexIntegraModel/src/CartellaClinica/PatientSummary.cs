/*
 * Holds a clinical document's summary as twelve AttoClinicoCollection sections, from Allergie to
 * Esenzioni, plus a PeriodoDiRiferimento. Both constructors leave every section empty but
 * non-null, and the typed constructor chains to the parameterless one before it sets Tipo. Every
 * section and the period are data members, so the summary moves through the data contract
 * serializer. That serializer builds [DataContract] objects without running their constructors, so
 * a section missing from incoming XML is null after reading, not empty.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.AttiClinici;

namespace valvivex.Integra.Model.CartellaClinica
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class PatientSummary : DocumentoClinico
    {
        /// <summary>
        /// One backing list per section property below. Each list is created in the parameterless
        /// constructor and is afterwards replaced only through its property setter.
        /// </summary>
        AttoClinicoCollection _allergie;
        AttoClinicoCollection _vaccinazioni;
        AttoClinicoCollection _listaproblemi;
        AttoClinicoCollection _accertamenti;
        AttoClinicoCollection _farmacoterapie;
        AttoClinicoCollection _statopaziente;
        AttoClinicoCollection _anamnesifamiliare;
        AttoClinicoCollection _abitudinidivita;
        AttoClinicoCollection _monitoraggio;
        AttoClinicoCollection _protesiausili;
        AttoClinicoCollection _accessi;
        AttoClinicoCollection _esenzioni;

        /// <summary>
        /// Chains to the parameterless constructor first, so all twelve lists exist before Tipo,
        /// inherited from DocumentoClinico, is assigned.
        /// </summary>
        public PatientSummary(TipoDocumento tipo)
            : this()
        {
            Tipo = tipo;
        }

        /// <summary>
        /// Creates every section list empty. Code that adds to a section through its getter relies
        /// on this, because no getter creates a missing list.
        /// </summary>
        public PatientSummary()
        {
            _allergie = new AttoClinicoCollection();
            _farmacoterapie = new AttoClinicoCollection();
            _listaproblemi = new AttoClinicoCollection();
            _vaccinazioni = new AttoClinicoCollection();
            _statopaziente = new AttoClinicoCollection();
            _anamnesifamiliare = new AttoClinicoCollection();
            _abitudinidivita = new AttoClinicoCollection();
            _monitoraggio = new AttoClinicoCollection();
            _accertamenti = new AttoClinicoCollection();
            _protesiausili= new AttoClinicoCollection();
            _accessi = new AttoClinicoCollection();
            _esenzioni = new AttoClinicoCollection();


            
        }

        /// <summary>
        /// Neither constructor sets this, so it is null until a caller assigns it.
        /// </summary>
        [DataMember]
        public Periodo PeriodoDiRiferimento { get; set; }

        /// <summary>
        /// Each section getter returns the live list, so adding to it changes this summary
        /// directly. Each setter swaps the reference, and a null assigned here is stored as is.
        /// </summary>
        [DataMember]
        public AttoClinicoCollection Allergie
        {
            get
            {
                return _allergie;
            }
            set
            {
                _allergie = value;
            }
        }

        /// <summary>
        /// None of these members sets Order, so the serializer writes them alphabetically after the
        /// DocumentoClinico members rather than in declaration order.
        /// </summary>
        [DataMember]
        public AttoClinicoCollection Accertamenti
        {
            get
            {
                return _accertamenti;
            }
            set
            {
                _accertamenti = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection Vaccinazioni
        {
            get
            {
                return _vaccinazioni;
            }
            set
            {
                _vaccinazioni = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection ListaProblemi
        {
            get
            {
                return _listaproblemi;
            }
            set
            {
                _listaproblemi = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection FarmacoTerapie
        {
            get
            {
                return _farmacoterapie;
            }
            set
            {
                _farmacoterapie = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection AbitudiniDiVita
        {
            get
            {
                return _abitudinidivita;
            }
            set
            {
                _abitudinidivita = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection AnamnesiFamiliare
        {
            get
            {
                return _anamnesifamiliare;
            }
            set
            {
                _anamnesifamiliare = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection StatoPaziente
        {
            get
            {
                return _statopaziente;
            }
            set
            {
                _statopaziente = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection Monitoraggio
        {
            get
            {
                return _monitoraggio;
            }
            set
            {
                _monitoraggio = value;
            }
        }


        [DataMember]
        public AttoClinicoCollection ProtesiAusili
        {
            get
            {
                return _protesiausili;
            }
            set
            {
                _protesiausili = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection Accessi
        {
            get
            {
                return _accessi;
            }
            set
            {
                _accessi = value;
            }
        }

        [DataMember]
        public AttoClinicoCollection Esenzioni
        {
            get
            {
                return _esenzioni;
            }
            set
            {
                _esenzioni = value;
            }
        }
    }
}
