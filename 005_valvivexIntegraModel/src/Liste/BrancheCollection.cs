/*
 * An IntegraList of Branca, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Liste
{
    public class BrancheCollection : IntegraList<Branca>
    {
    }
}
