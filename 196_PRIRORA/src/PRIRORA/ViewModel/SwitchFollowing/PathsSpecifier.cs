/*
 * Names a set of assigner regularities and copies the array both in and out, so callers cannot
 * change the stored one. Two instances are equal when their names and their regularities in order
 * are equal.
 */
namespace PRIRORA.ViewModel.SwitchFollowing
{
    using System;
    using System.Linq;

    using PRIRORA.NetworkTypes;

    public class PathsSpecifier : IEquatable<PathsSpecifier>
    {
        readonly AssignerRegularity[] regularitiesCacheAndversionCache;

        string nameAndversionCache;

        public PathsSpecifier(params AssignerRegularity[] regularities)
        {
            this.regularitiesCacheAndversionCache = (AssignerRegularity[])regularities.Clone();
        }

        public AssignerRegularity[] Regularities => (AssignerRegularity[])this.regularitiesCacheAndversionCache.Clone();

        /// <summary>
        /// The first regularity given; with an empty array this read throws.
        /// </summary>
        public AssignerRegularity PrimaryRegularity => this.regularitiesCacheAndversionCache[0];

        public string Name { get => nameAndversionCache; set => nameAndversionCache = value; }

        public override string ToString()
        {
            return this.Name ?? string.Empty;
        }

        public bool Equals(PathsSpecifier other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Names are compared with ordinal, case-sensitive equality, and two null names count
            // as equal.
            if (!string.Equals(this.Name, other.Name))
            {
                return false;
            }

            // Arrays of the same length must match position by position, so [A, B] and [B, A]
            // differ; arrays of different length are never equal.
            if (this.regularitiesCacheAndversionCache.Length == other.Regularities.Length)
            {
                return this.regularitiesCacheAndversionCache.Zip(other.Regularities, (l, r) => l == r).All(isEqual => isEqual);
            }

            return false;
        }
    }
}
