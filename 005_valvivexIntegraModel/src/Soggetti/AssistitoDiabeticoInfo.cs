/*
 * A record keyed by Identifier and CodiceFiscale, with two optional dates and an integer
 * StatoIntegrazioneGID. Equality and hashing use only the two keys.
 */
using System;

namespace valvivex.Integra.Model.Soggetti
{
    public class AssistitoDiabeticoInfo
    {

        public virtual string Identifier { get; set; }
        public virtual string CodiceFiscale { get; set; }
        public virtual DateTime? DataArruolamento { get; set; }
        public virtual DateTime? DataUltimoInvio { get; set; }
        public virtual int StatoIntegrazioneGID { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            AssistitoDiabeticoInfo other = obj as AssistitoDiabeticoInfo;
            if (other == null)
                return false;

            if (this.Identifier == other.Identifier && 
                this.CodiceFiscale == other.CodiceFiscale)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // The bar-joined keys match Equals, so equal records hash alike. A null key
            // concatenates as empty text and hashes the same as an empty one.
            return (this.Identifier + "|" + this.CodiceFiscale).GetHashCode();
        }  
    }
}
