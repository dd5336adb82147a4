/*
 * An IntegraList of Problema, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Liste
{
    public class ProblemiCollection : IntegraList<Problema>
    {
    }
}
