/*
 * Holds one DSP source and one DSP dest as a read-only pair with value equality. Two pairs compare
 * by their members rather than by reference, and the pair can be used as a dictionary or set key.
 */
using System;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Entity which pairs a source and dest.
	/// </summary>
	public sealed class SourceDestPair:IEquatable<SourceDestPair>
	{
		#region Member Variables

		private readonly IDspSource _source;
		private readonly IDspDest _dest;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs the instance.
		/// </summary>
		public SourceDestPair(IDspSource source, IDspDest dest)
		{
			_source = source;
			_dest = dest;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The source.
		/// </summary>
		public IDspSource Source { get { return _source; } }

		/// <summary>
		/// The dest.
		/// </summary>
		public IDspDest Dest { get { return _dest; } }

		#endregion

		#region Equality Members

		public bool Equals(SourceDestPair other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// Members are compared with object.Equals, so two null sources count as equal.
			return Equals(_source, other._source) && Equals(_dest, other._dest);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			return obj is SourceDestPair && Equals((SourceDestPair)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Order matters. Source hash 1 and dest hash 2 give 397 ^ 2 = 399, while the
				// swapped pair gives 794 ^ 1 = 795. The unchecked block lets the product wrap
				// instead of throwing.
				return (_source.GetHashCode() * 397) ^ (_dest.GetHashCode());
			}
		}

		#endregion
	}
}
