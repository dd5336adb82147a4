using valvivex.Integra.Model.AttiClinici.Referti;

namespace valvivex.Integra.Model.Liste
{
    /// <summary>
    /// A typed list of outcomes that gets its own XML contract name.
    /// </summary>
    public class EsitiCollection : IntegraList<Esito>
    {
    }
}
