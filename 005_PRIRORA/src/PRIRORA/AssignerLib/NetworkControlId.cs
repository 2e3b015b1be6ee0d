/*
 * Identifies a control by its ControlId fields plus a location that defaults to Main, so the same
 * named control at two locations gives two different ids. Equality adds an exact runtime type
 * match and an equal location to the base comparison. The hash combines both parts, so equal ids
 * hash alike.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AssignerLib
{
    [ SuppressMessage("ReSharper", "ClassNeverInstantiated.Global") ]
    public class NetworkControlId : ControlId
    {
        private readonly AssignerControlLocation _location;

        public NetworkControlId(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation location = AssignerControlLocation.Main) : 
                                base(name, regularity, regular, index)
        {
            _location = location;
        }

        public NetworkControlId(ControlId controlId, AssignerControlLocation location = AssignerControlLocation.Main) : base(controlId)
        {
            _location = location;
        }

        public AssignerControlLocation Location => _location;

        public override string ToString()
        {
            return base.ToString() + " " + Location;
        }

        public bool Equals(NetworkControlId other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // An exact type match, so an instance of a derived type never equals a
            // NetworkControlId with the same fields.
            if (other.GetType() != GetType())
                return false;

            // The location is compared only after the inherited fields already match.
            return base.Equals(other) && _location == other.Location;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkControlId);
        }

        public override int GetHashCode()
        {
            // XORs both hashes; ids that are equal under Equals have equal parts and therefore
            // equal hashes.
            return base.GetHashCode() ^ Location.GetHashCode();
        }
    }
}
