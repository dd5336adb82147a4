/*
 * Names the string keys for document metadata, grouped as FSE send fields, SAC send fields,
 * prescription codes and the author's name. Each key is a static property whose value is set once
 * by the static constructor.
 */
namespace valvivex.Integra.Model.AttiClinici
{
  public static class MetadataKey
  {
    /// <summary>
    /// The static constructor runs before the class is first used, so every property starts with
    /// its own name as its value. For example, MetadataKey.NRE reads "NRE" unless code assigns it
    /// something else.
    /// </summary>
    static MetadataKey()
    {
      FSEDataInvio = "FSEDataInvio";
      FSEIdDocumentBlob = "FSEIdDocumentBlob";
      FSEErrInvio = "FSEErrInvio";
      FSELivelloRiservatezza = "FSELivelloRiservatezza";

      SACDataInvio = "SACDataInvio";
      SACCodiceAutenticazione = "SACCodiceAutenticazione";
      SACErrInvio = "SACErrInvio";
      SACWarnInvio = "SACWarnInvio";
      SACComunicazioneInvio = "SACComunicazioneInvio";
      SACInvioFallitoDematerializzata = "SACInvioFallitoDematerializzata";
      SACDataAnnullamento = "SACDataAnnullamento";
      SACCodEsitoInserimento = "SACCodEsitoInserimento";

      CODICEINTERNOAPPLICATIVOCC = "CODICEINTERNOAPPLICATIVOCC";
      NRE = "NRE";
      BARCODERICETTA = "BARCODERICETTA";
      INVIODEMA = "INVIODEMA";

      NominativoAutoreDocumento = "NominativoAutoreDocumento";
    }
    /// <summary>
    /// The setters are public and static, so assigning one changes that key for every reader in the
    /// process from then on, and metadata stored under the old key is not found under the new one.
    /// </summary>
    public static string FSEDataInvio { get; set; }
    public static string FSEIdDocumentBlob { get; set; }
    public static string FSEErrInvio { get; set; }
    public static string FSELivelloRiservatezza { get; set; }
    public static string SACDataInvio { get; set; }
    public static string SACCodiceAutenticazione { get; set; }
    public static string SACCodEsitoInserimento { get; set; }
    public static string SACErrInvio { get; set; }
    public static string SACWarnInvio { get; set; }
    public static string SACComunicazioneInvio { get; set; }
    public static string SACInvioFallitoDematerializzata { get; set; }
    public static string SACDataAnnullamento { get; set; }
    public static string CODICEINTERNOAPPLICATIVOCC { get; set; }
    public static string NRE { get; set; }
    public static string BARCODERICETTA { get; set; }
    public static string INVIODEMA { get; set; }
    public static string NominativoAutoreDocumento { get; set; }
  }
}
