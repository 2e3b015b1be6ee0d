/*
 * Represents a chosen sync source with an optional input and sub-input number, as an immutable
 * value compared by content. Two selections are equal when source, input and sub-input all match,
 * and an unset number equals only another unset one. GetHashCode combines the same three fields,
 * so equal selections hash alike.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ViewModel.Clock
{
    public class SyncSourceSelection : IEquatable<SyncSourceSelection>
    {
        public SyncSourceSelection(SyncSource syncSource, int? input = null, int? subInput = null)
        {
            _syncSource = syncSource;
            _input = input;
            _subInput = subInput;
        }

        public SyncSource SyncSource
        {
            get
            {
                return _syncSource;
            }
        }

        public int? Input
        {
            get
            {
                return _input;
            }
        }

        public int? SubInput
        {
            get
            {
                return _subInput;
            }
        }

        public bool Equals(SyncSourceSelection other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return SyncSource == other.SyncSource
                && Input == other.Input
                && SubInput == other.SubInput;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a derived type never equals a
            // base instance here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SyncSourceSelection) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing. An unset
            // nullable hashes as 0, so a source with no numbers hashes to its enum value times 397
            // twice.
            unchecked
            {
                int hashCode = (int) SyncSource;
                hashCode = (hashCode*397) ^ Input.GetHashCode();
                hashCode = (hashCode*397) ^ SubInput.GetHashCode();
                return hashCode;
            }
        }

        private readonly int? _input;
        private readonly int? _subInput;
        private readonly SyncSource _syncSource;
    }
}
