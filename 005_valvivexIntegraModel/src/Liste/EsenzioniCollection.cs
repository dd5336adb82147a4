/*
 * An IntegraList of Esenzione, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Soggetti;
using valvivex.Integra.Model.Entita;


namespace valvivex.Integra.Model.Liste
{
    public class EsenzioniCollection : IntegraList<Esenzione>
    {
    }
}
