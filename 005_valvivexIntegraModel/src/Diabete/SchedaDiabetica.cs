/*
 * A diabetes record card: the patient's identity and age, the doctor's regional code, enrolment,
 * onset, visit and closing dates, therapy and free-text notes, two consent flags, and four lists
 * of OsservazioneDiabetica for tests, monitoring, lifestyle and further exams. The KnownType
 * attributes let the serializer accept the three listed types where a declared member type allows
 * them. The constructor creates the four lists empty and sets Tipo to SCHEDADIABETE.
 * Deserialization skips the constructor, so a deserialized card holds only what the data provides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using valvivex.Integra.Model.AttiClinici;


namespace valvivex.Integra.Model.Diabete
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  [KnownType(typeof(AbitudiniVitaDiabetici))]
  [KnownType(typeof(AntropometriaDiabetici))]
  [KnownType(typeof(ValoriCardiaci))]
  public class SchedaDiabetica : Integra.Model.Entita.Identifiable
  {
    #region "Members"
    /// <summary>
    /// The four lists share one item type and are separate, so which list an observation goes into
    /// decides its section.
    /// </summary>
    private List<OsservazioneDiabetica> _accertamenti;
    private List<OsservazioneDiabetica> _monitoraggio;
    private List<OsservazioneDiabetica> _abitudinidivita;
    private List<OsservazioneDiabetica> _ulterioriesami;

    private TipoDocumento _tipo;
    #endregion

    public SchedaDiabetica()
      : base()
    {
      _accertamenti = new List<OsservazioneDiabetica>();
      _monitoraggio = new List<OsservazioneDiabetica>();
      _abitudinidivita = new List<OsservazioneDiabetica>();
      _ulterioriesami = new List<OsservazioneDiabetica>();
      // This is the default for cards built in code. The setter on Tipo can still change it.
      _tipo = TipoDocumento.SCHEDADIABETE;
    }

    #region "Properties"
    [DataMember]
    public String CFPaziente
    {
      get;
      set;
    }

    [DataMember]
    public String NomePaziente
    {
      get;
      set;
    }

    [DataMember]
    public String CognomePaziente
    {
      get;
      set;
    }

    /// <summary>
    /// Stored as given and not worked out from any date in this class, so it can differ from the
    /// birth date implied by the fiscal code.
    /// </summary>
    [DataMember]
    public int EtaPaziente
    {
      get;
      set;
    }

    [DataMember]
    public String CodRegMedico
    {
      get;
      set;
    }

    /// <summary>
    /// This and the other three dates are not nullable, so any date that is never set reads as
    /// DateTime.MinValue.
    /// </summary>
    [DataMember]
    public DateTime DataArruolamento
    {
      get;
      set;
    }

    [DataMember]
    public DateTime DataInsorgenzaDiabete
    {
      get;
      set;
    }

    [DataMember]
    public DateTime DataVisita
    {
      get;
      set;
    }

    [DataMember]
    public DateTime DataChiusuraScheda
    {
      get;
      set;
    }

    [DataMember]
    public String Terapia
    {
      get;
      set;
    }

    [DataMember]
    public String EsamiRilevanti
    {
      get;
      set;
    }

    [DataMember]
    public String ProblemiAperti
    {
      get;
      set;
    }


    /// <summary>
    /// Boolean defaults to false, so consent that was never recorded looks the same as consent that
    /// was refused.
    /// </summary>
    [DataMember]
    public Boolean ConsensoGID
    {
      get;
      set;
    }

    [DataMember]
    public Boolean ConsensoTrattamentoDati
    {
      get;
      set;
    }

    [DataMember]
    public List<OsservazioneDiabetica> Accertamenti
    {
      get { return _accertamenti; }
      set { _accertamenti = value; }
    }

    [DataMember]
    public List<OsservazioneDiabetica> AbitudiniDiVita
    {
      get { return _abitudinidivita; }
      set { _abitudinidivita = value; }
    }

    [DataMember]
    public List<OsservazioneDiabetica> Monitoraggio
    {
      get { return _monitoraggio; }
      set { _monitoraggio = value; }
    }

    [DataMember]
    public List<OsservazioneDiabetica> UlterioriEsami
    {
      get { return _ulterioriesami; }
      set { _ulterioriesami = value; }
    }

    [DataMember]
    public String Note
    {
      get;
      set;
    }


    [DataMember]
    public TipoDocumento Tipo
    {
      get { return _tipo; }
      set { _tipo = value; }
    }
    #endregion
  }
}
