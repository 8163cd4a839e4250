/*
 * Describes a saved vanity search pattern whose equality and hash depend only on VanityRegex. Two
 * queries with the same pattern but different DateCreated therefore count as the same key in
 * VanityQueryList's dictionary.
 */
using BetterLists;
using Renbelia.Allatec.Vault.Utility.Regex;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Renbelia.Allatec.Vault.Data.State.Vanity.Queries
{
    [DataContract]
    public class VanityQuery
    {
        [DataMember]
        public RegexGenDescription VanityRegex { get; set; } = null!;

        [DataMember]
        public DateTime DateCreated { get; set; } = DateTime.UtcNow;

        public static bool operator ==(VanityQuery? a, VanityQuery? b)
        {
            if (a is not null)
                return a.Equals(b);
            else
                return b is null;
        }

        public static bool operator !=(VanityQuery? a, VanityQuery? b)
        {
            if (a is not null)
                return !a.Equals(b);
            else
                return b is not null;
        }

        public override bool Equals(object? obj)
        {
            if (obj == null)
                return false;

            // obj is typed as object, so this is a reference comparison and not the overloaded
            // operator.
            if (this == obj)
                return true;

            var other = obj as VanityQuery;
            // Uses the overloaded operator, which for a non-null other calls other.Equals(null)
            // and gets false.
            if (other == null)
                return false;

            return other.VanityRegex == VanityRegex;
        }

        public override int GetHashCode() => VanityRegex?.GetHashCode() ?? 0;
    }
}
