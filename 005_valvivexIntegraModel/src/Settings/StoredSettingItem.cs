/*
 * A named setting value whose equality uses only Identifier and Name, so two items that differ
 * only in Value count as equal.
 */
namespace valvivex.Integra.Model.Settings
{
    public class StoredSettingItem 
    {
        public StoredSettingItem()
        {
        }

        public virtual string Identifier { get; set; }
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            StoredSettingItem other = obj as StoredSettingItem;
            if (other == null)
                return false;

            if (this.Identifier == other.Identifier && 
                this.Name == other.Name)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // Joins the two keys with a bar, in line with Equals. A null part concatenates as
            // empty text, so a null key and an empty key hash alike.
            return (this.Identifier + "|" + this.Name).GetHashCode();
        }      
    }
}
