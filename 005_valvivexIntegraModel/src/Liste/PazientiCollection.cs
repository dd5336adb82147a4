/*
 * An IntegraList of Paziente, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.Soggetti;

namespace valvivex.Integra.Model.Liste
{
    public class PazientiCollection : IntegraList<Paziente>
    {
    }
}
