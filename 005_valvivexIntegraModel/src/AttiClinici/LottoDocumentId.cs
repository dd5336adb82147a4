/*
 * Describes one lot of document identifiers for the document dashboard: group, type, code,
 * sequence number, acquisition and exhaustion dates, state and the doctor's fiscal code.
 * DataEsaurimento is nullable, so null means no exhaustion date. StatoLotto is a plain int, and
 * the nested StatoLottoId enum names its values.
 */
using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Lotto cruscotto documentale.
  /// </summary>
  public class LottoDocumentId
  {
    /// <summary>
    /// Identificativo del lotto.
    /// </summary>
    [DataMember]
    public virtual string LottoId { get; set; }

    [DataMember]
    public virtual string CodiceRaggruppamento { get; set; }
    [DataMember]
    public virtual string TipologiaLotto { get; set; }
    [DataMember]
    public virtual string CodiceLotto { get; set; }
    [DataMember]
    public virtual int ProgressivoLotto { get; set; }
    [DataMember]
    public virtual DateTime DataAcquisizione { get; set; }
    [DataMember]
    public virtual DateTime? DataEsaurimento { get; set; }
    [DataMember]
    public virtual int StatoLotto { get; set; }
    /// <summary>
    /// Codice fiscale del medico.
    /// </summary>
    [DataMember]
    public virtual string CodiceFiscaleMedico { get; set; }

    /// <summary>
    /// This enum is not a data member. Callers cast StatoLotto to it, and an int outside 0 to 2
    /// casts without error but matches no named member.
    /// </summary>
    public enum StatoLottoId
    {
      Esaurito = 0,
      InUso = 1,
      UsoFuturo = 2
    }
  }
}
