namespace valvivex.Integra.Model.AttiClinici
{
  /// <summary>
  /// This holds a document's raw content keyed by Id. It has no contract attributes.
  /// </summary>
  public class DocumentBlob
  {
    /// <summary>
    /// Document identity.
    /// </summary>
    public virtual string Id { get; set; }

    /// <summary>
    /// Content of the document.
    /// </summary>
    public virtual byte[] Content { get; set; }
  }
}
