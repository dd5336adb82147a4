/*
 * An enumerable collection of StoredSettingItem tied to one identifier, readable by position or by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace valvivex.Integra.Model.Settings
{
    public class StoredSettings : IEnumerable<StoredSettingItem>
    {
        private readonly string _identifier;
        private readonly List<StoredSettingItem> items = new List<StoredSettingItem>();

        public StoredSettings(string identifier)
        {
            this._identifier = identifier;
        }

        public string Identifier { get { return _identifier; } }

        public IEnumerator<StoredSettingItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public StoredSettingItem this[int index]
        {
            // An out-of-range index returns null instead of throwing. The setter has no such
            // guard.
            get
            {
                try
                {
                    return items[index];
                }
                catch (Exception)
                {
                    return null;
                }
            }

            set
            {
                items[index] = value;
            }
        }

        public StoredSettingItem this[string name]
        {
            get
            {
                // Names compare case-insensitively through ToLower, and the first match wins.
                return items.FirstOrDefault(item => item.Name.ToLower() == name.ToLower());
            }
            set
            {
                // An existing item with that name keeps its own object and takes only the new
                // Value. Otherwise the given item is added as is, under its own Name rather than
                // the indexer key.
                StoredSettingItem i = items.FirstOrDefault(item => item.Name.ToLower() == name.ToLower());
                if (i != null)
                    i.Value = value.Value;
                else
                    items.Add(value);
            }
        }
    }
}
