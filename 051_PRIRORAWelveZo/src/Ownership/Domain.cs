/*
 * Defines a protocol domain as a DomainId plus an optional index and a tier, and compares domains
 * by value. DomainIdHelpers builds two lookup sets once, when the type is first used: every
 * declared DomainId value, and the values whose IndexedAttribute reports IsIndexed. Build uses the
 * second set to accept or reject an index for a given id. Equality, hashing and ToString all use
 * Id, Index and Tier together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Ownership
{
    [VersionOneFeature]
    public sealed class Domain : IEquatable<Domain>
    {
        /// <summary>
        /// Index 0 is reserved to mean "no index", so Build rejects 0 for an indexed domain and
        /// accepts only 0 for the others.
        /// </summary>
        public const uint NoIndex = 0;

        public readonly DomainId Id;
        public readonly uint Index;
        public readonly uint Tier;

        /// <summary>
        /// Neither constructor checks the index against the id; only Build does.
        /// </summary>
        public Domain(DomainId id, uint tier)
        {
            Id = id;
            Index = NoIndex;
            Tier = tier;
        }

        public Domain(DomainId id, uint index, uint tier)
        {
            Id = id;
            Index = index;
            Tier = tier;
        }

        /// <summary>
        /// Returns null when the index does not fit the id. Device has no IndexedAttribute, so
        /// Build(Device, 0, 1) gives a domain, but Build(Device, 3, 1) gives null.
        /// </summary>
        public static Domain Build(DomainId id, uint index, uint tier)
        {
            if (id.IsIndexed())
            {
                return index == NoIndex ? null : new Domain(id, index, tier);
            }

            return index == NoIndex ? new Domain(id, tier) : null;
        }

        public bool IsIndexed => Index != NoIndex;

        public bool Equals(Domain other)
        {
            if (other == null)
            {
                return false;
            }

            // Domain does not overload ==, so this is a reference check that skips the field
            // comparison.
            if (other == this)
            {
                return true;
            }

            return Id == other.Id && Index == other.Index && Tier == other.Tier;
        }

        public override bool Equals(object obj) => Equals(obj as Domain);

        public override int GetHashCode() => ((int)(uint)Id * 397 ^ (int)Index) * 397 ^ (int)Tier;

        /// <summary>
        /// For example, Device with tier 0 prints "Device tier 0", and the index part is added only
        /// when the index is nonzero.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder().Append(Id);

            if (Index != NoIndex)
            {
                builder.Append(".").Append(Index);
            }

            builder.Append(" tier ").Append(Tier);
            return builder.ToString();
        }
    }

    public static class DomainIdHelpers
    {
        private static readonly HashSet<DomainId> s_DefinedDomains = new HashSet<DomainId>(Enum.GetValues(typeof(DomainId)).Cast<DomainId>());

        private static readonly HashSet<DomainId> indexedDomainsHashSet =
            new HashSet<DomainId>(AttributeHelpers.GetFromEnumEntries<DomainId, IndexedAttribute>().Where(x => x.Value != null && x.Value.IsIndexed).Select(x => x.Key));

        public static bool IsDefined(this DomainId domainId) => s_DefinedDomains.Contains(domainId);

        public static bool IsIndexed(this DomainId domainId) => indexedDomainsHashSet.Contains(domainId);
    }
}
