/*
 * Represents a municipality keyed by its ISTAT code. Every constructor that takes arguments calls
 * SetISTAT, which appends one ID with the ISTATCOMUNI code system, the ISTAT code and the name to
 * the inherited IDs collection. The longer constructors also fill in the province abbreviation and
 * then the postal code. Both are optional data members.
 */
using System;

using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization;


namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Comune : Identifiable
  {
    public Comune()
      : base()
    {}

    public Comune(String codiceISTAT, String nomeComune)
    {
      SetISTAT(codiceISTAT, nomeComune);
    }

    public Comune(String codiceISTAT, String nomeComune, String siglaProvincia)
    {
      SetISTAT(codiceISTAT, nomeComune);
      provincia = siglaProvincia;
    }

    public Comune(String codiceISTAT, String nomeComune, String siglaProvincia, String capComune)
    {
      SetISTAT(codiceISTAT, nomeComune);
      provincia = siglaProvincia;
      cap = capComune;
    }



    /// <summary>
    /// Stays null when the one- or two-argument constructors are used.
    /// </summary>
    private String provincia;

    [DataMember(IsRequired = false)]
    /// <summary>
    /// Provincia del comune
    /// </summary>
    public String Provincia
    {
      get { return provincia; }
      set { provincia = value; }
    }

    private String cap;

    [DataMember(IsRequired = false)]
    public String CAP
    {
      get { return cap; }
      set { cap = value; }
    }

    /// <summary>
    /// Each call adds a new entry instead of replacing an existing one, so calling it more than
    /// once gives more than one ISTATCOMUNI ID.
    /// </summary>
    private void SetISTAT(String codiceISTAT, String nomeComune)
    {
      ID comune = new ID();
      comune.CodeSystemName = CodeSystemName.ISTATCOMUNI;
      comune.Code = codiceISTAT;
      comune.DisplayName = nomeComune;
      IDs.Add(comune);
    }
  }
}
