/*
 * Records an additional service that was performed. It holds the date, the service, the
 * indication, an optional authorization and a note, and the constructor tags the inherited Tipo.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;

namespace valvivex.Integra.Model.AttiClinici.PrestazioniAggiuntive
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class EventoPrestazioneAggiuntiva : DocumentoClinico
    {
        public EventoPrestazioneAggiuntiva()
        {
            // The DataContractSerializer does not run this constructor. A deserialized instance
            // therefore has whatever Tipo the incoming data carries.
            this.Tipo = TipoDocumento.PRESTAZIONEAGGIUNTIVA;
        }

        /// <summary>
        /// This is a non-nullable DateTime, so if it is never set it is DateTime.MinValue.
        /// </summary>
        [DataMember(Order=1)]
        public DateTime DataEffettuazione { get; set; }

        [DataMember(Order=2)]
        public PrestazioneAggiuntiva PrestazioneEffettuata { get; set; }

        [DataMember(Order = 3)]
        public IndicazionePrestazioneAggiuntiva Indicazione { get; set; }

        [DataMember(IsRequired = false, Order = 4)]
        public String Autorizzazione { get; set; }

        [DataMember(IsRequired = false, Order = 5)]
        public String Note { get; set; }
    }
}
