using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Liste
{
    /// <summary>
    /// A typed list of prescription items with its own root name in XML.
    /// </summary>
    public class ItemPrescrizioneCollection : IntegraList<valvivex.Integra.Model.AttiClinici.Prescrizione.ItemPrescrizione>
    {
    }
}
