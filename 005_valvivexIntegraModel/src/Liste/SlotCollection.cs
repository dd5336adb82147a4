/*
 * A slot list keyed by Chiave regardless of case: lookup returns the first match or null, and Add
 * first removes every slot with that key.
 */
using System;

namespace valvivex.Integra.Model.Liste
{
    public class SlotCollection : IntegraList<valvivex.Integra.Model.Entita.Slot>
    {
        public valvivex.Integra.Model.Entita.Slot GetBySlotName(string name)
        {
            foreach (var s in this)
            {
                if (s.Chiave.ToLower() == name.ToLower())
                    return s;
            }
            return null;
        }

        /// <summary>
        /// Example: adding (Tel, 1) then (TEL, 2) leaves one slot, (TEL, 2), at the end.
        /// </summary>
        public void Add(valvivex.Integra.Model.Entita.Slot item)
        {
            this.RemoveAll(delegate(valvivex.Integra.Model.Entita.Slot i) { return i.Chiave.ToLower() == item.Chiave.ToLower(); });
            base.Add(item);
        }

    }
}
