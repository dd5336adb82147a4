/*
 * Records one patient consent as a state string, a type string and an optional date. The nested
 * StatoConsenso and TipoConsenso classes list the state and type values, but nothing here checks
 * the strings against them.
 */
using System;
using System.Runtime.Serialization;


namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Consenso
  {
    /// <summary>
    /// A new default instance starts as not provided, with an undefined type and no date. Both of
    /// these values are non-null strings, so a default Consenso never carries a null Stato or Tipo.
    /// </summary>
    public Consenso()
    {
      _stato = StatoConsenso.NONFORNITO;
      _tipo = TipoConsenso.NONDEFINITO;
      _data = null;
    }

    /// <summary>
    /// Stores the arguments exactly as given, including null.
    /// </summary>
    public Consenso(String stato, String tipo, DateTime? data)
    {
      _stato = stato;
      _tipo = tipo;
      _data = data;
    }

    private String _stato;

    [DataMember(IsRequired = false)]
    public String Stato
    {
      get { return _stato; }
      set { _stato = value; }
    }

    private String _tipo;

    [DataMember(IsRequired = false)]
    public String Tipo
    {
      get { return _tipo; }
      set { _tipo = value; }
    }

    private DateTime? _data;

    [DataMember(IsRequired = false)]
    public DateTime? Data
    {
      get { return _data; }
      set { _data = value; }
    }

    public static class StatoConsenso
    {
      /// <summary>
      /// These are static readonly rather than const, so referencing code reads the value at run
      /// time instead of copying it in at compile time.
      /// </summary>
      public readonly static String NONFORNITO = "";
      public readonly static String NEGATO = "NEGATO";
      public readonly static String RILASCIATO = "RILASCIATO";
      public readonly static String REVOCATO = "REVOCATO";
    }

    public static class TipoConsenso
    {
      public readonly static String NONDEFINITO = "";
      public readonly static String FSE = "FSE";
      public readonly static String PRIVACY = "PRIVACY";
    }

  }
}
