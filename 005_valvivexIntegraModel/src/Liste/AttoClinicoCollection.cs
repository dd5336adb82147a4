/*
 * An IntegraList of AttoClinico, inheriting its XML read and write helpers.
 */
using valvivex.Integra.Model.AttiClinici;



namespace valvivex.Integra.Model.Liste
{
    public class AttoClinicoCollection : IntegraList<valvivex.Integra.Model.AttiClinici.AttoClinico>
    {

    }
}
