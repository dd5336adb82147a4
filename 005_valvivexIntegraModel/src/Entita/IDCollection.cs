/*
 * A list of ID that keeps one entry per code-system string when filled through its own Add, and
 * finds an entry by that string.
 */
using System.Collections.Generic;
using System.Linq;

namespace valvivex.Integra.Model.Entita
{
    public class IDCollection : List<ID>
    {
        /// <summary>
        /// Being new rather than override, this runs only through an IDCollection reference;
        /// List&lt;ID&gt;.Add or AddRange skip the replacement. Example: adding {A, ATC} then {B,
        /// ATC} leaves only B, at the end.
        /// </summary>
        new public void Add(ID item)
        {
            var index = FindIndex(delegate(ID id) { return id.CodeSystemName == item.CodeSystemName; });
            if (index >= 0)
                RemoveAt(index);
            base.Add(item);
        }

        public ID GetIDbyCodeSystem(string code)
        {
            if (this == null) return null;
            return this.FirstOrDefault(id => id.CodeSystemName == code);
        }
    }
}
