using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici
{
  /// <summary>
  /// Document identifiers are scoped per doctor through the fiscal code.
  /// </summary>
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Documento cruscotto documentale.
  /// </summary>
  public class DocumentId
  {
    /// <summary>
    /// Identificativo del documento.
    /// </summary>
    [DataMember]
    public virtual string Id { get; set; }
    /// <summary>
    /// Codice Fiscale del medico.
    /// </summary>
    [DataMember]
    public virtual string CodiceFiscaleMedico { get; set; }
  }
}
