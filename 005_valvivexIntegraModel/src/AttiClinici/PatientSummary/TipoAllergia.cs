using System.Runtime.Serialization;
using Entita = valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.PatientSummary
{
    /// <summary>
    /// Indica il tipo di allergia (tipo Description)
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class TipoAllergia: Entita.Identifiable
    {       
        /// <summary>
        /// A new instance each time, as callers own what they set.
        /// </summary>
        public static TipoAllergia Allergia { get { return Crea("ALLERGIA", "Allergia"); } }

        public static TipoAllergia Intolleranza { get { return Crea("INTOLLERANZA", "Intolleranza"); } }

        static TipoAllergia Crea(string codice, string descrizione)
        {
            TipoAllergia tipo = new TipoAllergia();
            tipo.AddID(codice, Entita.CodeSystemName.UNCODEDINFO, descrizione);
            return tipo;
        }
    }
}
