/*
 * Holds one country record: an entry time, an entry type, a country hex code and a region, all
 * exposed through plain properties. Equality and hashing look only at the country hex code.
 * Records for the same code with different times or regions therefore count as equal, and they
 * collapse to one entry as HashSet items or dictionary keys.
 */
using System;

namespace TachoGraphApp.Utilities
{
    public class CountryData
    {
        private long entryTime;
        private string entryType;

        private string countryHex;
        private string region;

        public override Int32 GetHashCode()
        {
            // With one field, the hash is 31 plus the string's hash, or just 31 for a null code;
            // unchecked keeps overflow wrapping even in a checked build.
            const Int32 PRIME = 31;
            Int32 result = 1;
            result = unchecked(PRIME * result + (this.countryHex == null ? 0 : this.countryHex.GetHashCode()));
            return result;
        }

        public override bool Equals(Object obj)
        {
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            // Requires an exact type match, so a subclass instance never equals a plain
            // CountryData with the same code.
            if (this.GetType() != obj.GetType())
                return false;

            CountryData other = (CountryData)obj;

            if (this.countryHex == null)
            {
                if (other.countryHex != null)
                    return false;
            }
            else if (!this.countryHex.Equals(other.countryHex))
                return false;

            return true;
        }

        public virtual long EntryTime
        {
            get
            {
                return entryTime;
            }
            set
            {
                this.entryTime = value;
            }
        }

        public string EntryType
        {
            get
            {
                return entryType;
            }
            set
            {
                this.entryType = value;
            }
        }

        public virtual string CountryHex
        {
            get
            {
                return countryHex;
            }
            set
            {
                this.countryHex = value;
            }
        }

        public virtual string Region
        {
            get
            {
                return region;
            }
            set
            {
                this.region = value;
            }
        }


    }
}
