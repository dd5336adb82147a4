/*
 * Carries one clinical access for data contract serialization: the participants, the date of the
 * service, the access type, the related problem and a diagnostic hypothesis. TipoAccesso is a free
 * string, and the TipoAccesso01 to TipoAccesso06 constants list the two-digit codes next to it,
 * but the setter accepts any value.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.AttiClinici
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Classe di servizio per la trasmissione di Accessi al Datalayer.
  /// </summary>
  public class Accesso
  {
    /// <summary>
    /// These are const, so their values are copied into any code that references them, and that
    /// code must be recompiled if a value changes.
    /// </summary>
    public const String TipoAccesso01 = "01";
    public const String TipoAccesso02 = "02";
    public const String TipoAccesso03 = "03";
    public const String TipoAccesso04 = "04";
    public const String TipoAccesso05 = "05";
    public const String TipoAccesso06 = "06";

    [DataMember]
    public PartecipantiCollection Partecipanti
    {
      get;
      set;
    }

    /// <summary>
    /// DateTime is not nullable, so an access whose date is never set holds DateTime.MinValue.
    /// </summary>
    [DataMember]
    public DateTime DataPrestazione
    {
      get;
      set;
    }

    [DataMember]
    public String TipoAccesso
    {
      get;
      set;
    }

    [DataMember]
    public Problema Problema
    {
      get;
      set;
    }

    [DataMember]
    public String IpotesiDiagnostica
    {
      get;
      set;

    }
  }
}
