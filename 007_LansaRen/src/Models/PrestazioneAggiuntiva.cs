/*
 * Serializable data-contract subtype of PrestazioneExtra that adds no members. Its constructor
 * only chains to the base, so instances carry exactly the PrestazioneExtra state under their own
 * contract type.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using System.Resources;
using LansaRen.DALVenere;
using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;


namespace LansaRen.Models
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model"), KnownType(typeof(PrestazioneAggiuntiva))]    
    class PrestazioneAggiuntiva : PrestazioneExtra
    {
        public PrestazioneAggiuntiva()
            : base()
        {
        }
    }
}
