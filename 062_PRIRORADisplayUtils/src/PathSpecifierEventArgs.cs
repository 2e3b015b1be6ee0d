/*
 * Event data naming a path by a regularity and an integer. Equality and hashing are by value.
 */
using System;
using System.Globalization;
using PRIRORA.NetworkTypes;
namespace PRIRORA.DisplayUtils
{
    public class PathSpecifierEventArgs : EventArgs, IEquatable<PathSpecifierEventArgs>
    {
        private readonly AssignerRegularity _regularity;
        private readonly int _regular;

        public PathSpecifierEventArgs(AssignerRegularity regularity, int regular)
        {
            _regularity = regularity;
            _regular = regular;
        }

        public AssignerRegularity Regularity
        {
            get { return _regularity; }
        }

        public int Regular
        {
            get { return _regular; }
        }

        #region IEquatable
        public bool Equals(PathSpecifierEventArgs other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // An exact runtime type match is required, so a subclass instance never equals a base
            // instance with the same fields.
            if (other.GetType() != GetType())
            {
                return false;
            }

            return Regularity == other.Regularity
                    && Regular == other.Regular;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PathSpecifierEventArgs);
        }

        public override int GetHashCode()
        {
            // Regularity shifted left 16 bits, XORed with Regular. Regularity 2 and Regular 5 give
            // 0x20005 = 131077.
            return ((Convert.ToInt32(Regularity, CultureInfo.InvariantCulture))) << 16 ^ Regular;
        }
        #endregion
    }
}
