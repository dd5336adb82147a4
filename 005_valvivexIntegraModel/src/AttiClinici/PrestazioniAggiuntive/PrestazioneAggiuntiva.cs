/*
 * Describes a service through the inherited identifier support plus a type. The second constructor
 * registers one code at creation.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using System.Xml.Serialization;

namespace valvivex.Integra.Model.AttiClinici.PrestazioniAggiuntive
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class PrestazioneAggiuntiva : Identifiable
    {
        public PrestazioneAggiuntiva()
        {
        }

        public PrestazioneAggiuntiva(string codice, string codeSystemName, string descrizione)
        {
            // Passes the code, its code-system name and its description to the inherited AddID.
            AddID(codice, codeSystemName, descrizione);
        }

        [DataMember(Order=1)]
        public TipoPrestazioneAggiuntiva Tipo { get; set; }
    }
}
