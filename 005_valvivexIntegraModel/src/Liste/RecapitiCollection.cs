/*
 * A list of Recapito that keeps at most one entry per TypeName when it is filled through its own
 * Add.
 */
using System.Collections.Generic;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.Liste
{
    public class RecapitiCollection : List<Recapito>
    {
        /// <summary>
        /// This Add hides List.Add rather than overriding it, so a call through a
        /// List&lt;Recapito&gt; reference appends without replacing. A replacement entry goes to
        /// the end of the list.
        /// </summary>
        public void Add(Recapito item)
        {
            int position = FindIndex(delegate(Recapito id) { return id.TypeName == item.TypeName; });
            if (position >= 0)
                this.RemoveAt(position);

            base.Add(item);
        }


        public Recapito GetIDbyRecapitoType(string type)
        {
            foreach (Recapito item in this)
            {
                if (item.TypeName == type)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
