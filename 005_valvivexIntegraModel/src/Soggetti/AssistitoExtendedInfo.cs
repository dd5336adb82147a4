/*
 * Plain record of a CodiceFiscale with a StatoIntegrazioneAssistito, an IdIntegrazione string, an
 * optional date and an MPI string. There is no equality override, so instances compare by
 * reference.
 */
using System;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Soggetti
{
    public class AssistitoExtendedInfo
    {
        public virtual string CodiceFiscale { get; set; }
        public virtual StatoIntegrazioneAssistito StatoIntegrazione { get; set; }
        public virtual string IdIntegrazione { get; set; }
        public virtual DateTime? DataUltimoAggiornamento { get; set; }
        public virtual string MPI { get; set; }
    }
}
