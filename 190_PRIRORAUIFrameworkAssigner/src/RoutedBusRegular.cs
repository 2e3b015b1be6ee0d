/*
 * Immutable pairing of a regular number with a flag saying whether it routes subtractively, with
 * value equality over both fields.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public class RoutedBusRegular
    {
        public RoutedBusRegular(int regular, bool routesSubtractively)
        {
            _regular = regular;
            _routesSubtractively = routesSubtractively;
        }

        public int Regular
        {
            get { return _regular; }
        }

        public bool RoutesSubtractively
        {
            get { return _routesSubtractively; }
        }

        public bool Equals(RoutedBusRegular other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Instances must have the same runtime type, so a derived-class instance never equals
            // a base-class one even with matching fields.
            if (other.GetType() != GetType())
            {
                return false;
            }
            return Regular.Equals(other.Regular) && RoutesSubtractively.Equals(other.RoutesSubtractively);
        }

        public override bool Equals(object other)
        {
            // Any object that is not a RoutedBusRegular becomes null here and compares unequal.
            return Equals(other as RoutedBusRegular);
        }

        public override int GetHashCode()
        {
            // The subtractive flag scales the hash, so for Regular 4 a subtractive instance hashes
            // to 92 and a non-subtractive one to 4.
            return Regular.GetHashCode() * (RoutesSubtractively ? 23 : 1);
        }

        private readonly int _regular;
        private readonly bool _routesSubtractively;
    }
}
