using valvivex.Integra.Model.AttiClinici.Referti;

namespace valvivex.Integra.Model.Liste
{
    /// <summary>
    /// A typed list of report items that gets its own XML contract name.
    /// </summary>
    public class ItemRefertoCollection : IntegraList<ItemReferto> 
    {        
    }
}
