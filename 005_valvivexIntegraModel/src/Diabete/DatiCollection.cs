/*
 * A list of Identifiable, so one collection can hold any mix of its subclasses.
 */
using System.Collections.Generic;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Diabete
{
    public class DatiCollection : List<Identifiable>
    {
    }
}
