/*
 * An IntegraList of Consenso, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Liste
{
    public class ConsensiCollection : IntegraList<Consenso>
    {
    }
}
