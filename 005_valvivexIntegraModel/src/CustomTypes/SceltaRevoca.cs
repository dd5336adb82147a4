/*
 * Carries the data for a choice or revocation: the dates and reasons of choice and revocation, and
 * the date national health service assistance ends. Every date is nullable, so null means not set,
 * and both reasons are free strings. The public properties are the data members, and the private
 * fields at the end only store their values.
 */
using System;
using System.Runtime.Serialization;


namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Dati anagrafici non presenti nel Codice Fiscale utili al processo 
  /// di Scelta/Revoca (RFC 20140507)
  /// </summary>
  public class SceltaRevoca
  {
    [DataMember(IsRequired = false)]
    public DateTime? DataScelta
    {
      get { return dataScelta; }
      set { dataScelta = value; }
    }

    [DataMember(IsRequired = false)]
    public DateTime? DataRevoca
    {
      get { return dataRevoca; }
      set { dataRevoca = value; }
    }

    [DataMember(IsRequired = false)]
    public String MotivoScelta
    {
      get { return motivoScelta; }
      set { motivoScelta = value; }
    }

    [DataMember(IsRequired = false)]
    public String MotivoRevoca
    {
      get { return motivoRevoca; }
      set { motivoRevoca = value; }
    }

    [DataMember(IsRequired = false)]
    public DateTime? DataFineAssistenzaSSN
    {
      get { return dataFineAssistenzaSSN; }
      set { dataFineAssistenzaSSN = value; }
    }

    #region Datamembers
    /// <summary>
    /// These fields have no DataMember attribute, so only the properties above are serialized.
    /// </summary>
    DateTime? dataScelta;
    DateTime? dataRevoca;
    String motivoScelta;
    String motivoRevoca;
    DateTime? dataFineAssistenzaSSN;
    #endregion
  }
}
