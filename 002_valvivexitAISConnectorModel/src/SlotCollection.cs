/*
 * A slot list keyed by Chiave and compared case-insensitively through lowercasing, where Add
 * replaces any slot that has the same key.
 */
using System;
using System.Xml.Serialization;

namespace valvivex.it.AIS.Connector.Model
{
    public class SlotCollection : IntegraList<Slot>
    {
        public Slot GetBySlotName(string name)
        {
            foreach (Slot i in this)
            {
                // Lowercases both sides, so a slot with a null key, or a null name, throws.
                if (i.Chiave.ToLower() == name.ToLower())
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Hides List.Add with new, so calls made through a base-typed reference skip the
        /// replacement.
        /// </summary>
        public new void Add(Slot item)
        {
            // Cancello slot eventuali con lo stesso nome
            this.RemoveAll(
                i => i.Chiave.ToLower() == item.Chiave.ToLower()
                );

            // Aggiungo lo slot:
            base.Add(item);
        }
    }
}
