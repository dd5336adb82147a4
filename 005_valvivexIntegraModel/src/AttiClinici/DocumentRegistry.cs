using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace valvivex.Integra.Model.AttiClinici
{
  /// <summary>
  /// This tracks one document's send state toward FSE and SAC, plus free key/value metadata.
  /// </summary>
  public class DocumentRegistry
  {
    private IDictionary<string, string> _metadata;

    public virtual string IdDocumento
    {
      get;
      set;
    }

    /// <summary>
    /// Stato invio documento a SAC.
    /// </summary>
    public virtual Int32 StatoSAC
    {
      get;
      set;
    }

    /// <summary>
    /// Stato invio documento a FSE.
    /// </summary>
    public virtual Int32 StatoFSE
    {
      get;
      set;
    }

    /// <summary>
    /// Opzionale. Se null, il documento è utilizzato in modalità singoli documenti.
    /// </summary>
    [XmlIgnore]
    public virtual Uri ContentRepositoryURN
    {
      get;
      set;
    }

    /// <summary>
    /// Data creazione documento.
    /// </summary>
    public virtual DateTime DataCreazione
    {
      get;
      set;
    }

    /// <summary>
    /// CodiceFiscale del medico che ha creato il documento.
    /// </summary>
    public virtual string CodiceFiscaleAutore
    {
      get;
      set;
    }

    /// <summary>
    /// CodiceFiscale del paziente.
    /// </summary>
    public virtual string CodiceFiscalePaziente
    {
      get;
      set;
    }

    /// <summary>
    /// CodiceFiscale del medico che ha chiuso il documento.
    /// </summary>
    public virtual string CodiceFiscaleDataEnterer
    {
      get;
      set;
    }

    /// <summary>
    /// Tipo documento.
    /// </summary>
    public virtual string Tipo
    {
      get;
      set;
    }

    /// <summary>
    /// Nome del paziente.
    /// </summary>
    public virtual string NomePaziente
    {
      get;
      set;
    }

    /// <summary>
    /// Cognome del paziente.
    /// </summary>
    public virtual string CognomePaziente
    {
      get;
      set;
    }

    /// <summary>
    /// Stati documento a FSE
    /// </summary>
    public enum StatoDocFSE
    {
      /// <summary>
      /// -1 is kept apart from 0 so that a state that was never set differs from a state that is
      /// ready to send.
      /// </summary>
      NonDefinito = -1,
      DaInviare = 0,
      DaFirmare = 1,
      Inviato = 2,
      Fallito = 3,
      Annullato = 4,
      DaFirmareAnnullato = 5,
      InviatoDaStampare = 6,
      InFirma = 7,
      DemaFallita = 8
    }

    /// <summary>
    /// Stati documento a SAC
    /// </summary>
    public enum StatoDocSAC
    {
      NonDefinito = -1,
      DaInviare = 0,
      Inviato = 1,
      Fallito = 2,
      Annullato = 3,
      InvioDaConfermare = 4,
      DaConfermareAnnullato = 5,
      RettificaDaConfermare = 6,
      AnnullamentoDaConfermare = 7,
      PromemoriaDaStampare = 8,
      DemaFallita = 9,
      RicettaSSN_DaStampare = 10,
      RicettaSSN_DPCM_DaStampare = 11,
    }

    /// <summary>
    /// The dictionary is also excluded from XML, because XmlSerializer cannot handle IDictionary.
    /// </summary>
    [XmlIgnore]
    public virtual IDictionary<string, string> Metadata
    {
      // Creation is lazy, so the getter never returns null even after null is assigned.
      get { return _metadata ?? (_metadata = new Dictionary<string, string>()); }
      set { _metadata = value; }
    }

    /// <summary>
    /// Restituisce il valore del metadato specificato se è presente.
    /// </summary>
    public bool TryGetMetadata(string key, out string value)
    {
      // This makes two lookups. A missing key yields false and a null value.
      bool result = this.Metadata.ContainsKey(key);

      value = result ? this.Metadata[key] : null;

      return result;
    }

    /// <summary>
    /// Imposta il valore del metadato e, se non esiste, lo aggiunge alla collezione.
    /// </summary>
    public void SetMetadata(string key, string value)
    {
      // Setting a key updates it in place or adds it, so duplicate keys never cause an exception.
      if (this.Metadata.ContainsKey(key))
        this.Metadata[key] = value;
      else
        this.Metadata.Add(key, value);
    }
  }
}
