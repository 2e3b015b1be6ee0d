/*
 * Two-part protocol version ordered by Major, then Minor, plus a fixed list of the known protocol
 * versions in ascending order.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo {
	public struct Version : IComparable<Version> {

		public readonly ushort Major;
		public readonly ushort Minor;

		public Version(ushort majorVersionNumber, ushort minorVersionNumber) {
			Major = majorVersionNumber;
			Minor = minorVersionNumber;
		}

		/// <summary>
		/// Major decides first, and Minor is compared only when the majors are equal. For example,
		/// V1.2 against V1.10 gives -1, and V2.0 against V1.9 gives 1.
		/// </summary>
		public int CompareTo(Version other) {
			if (this.Major != other.Major) {
				if (this.Major > other.Major) {
					return 1;
				}
				return -1;
			}

			if (this.Minor != other.Minor) {
				if (this.Minor > other.Minor) {
					return 1;
				}
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// V0.0, which sorts below InitialVersion V0.1.
		/// </summary>
		public static readonly Version None = new Version(0, 0);

		public override string ToString() {
            return string.Format("V{0}.{1}", Major, Minor);
		}

	}

	public static class ProtocolVersions {
		public static readonly Version InitialVersion = new Version(0, 1);
		public static readonly Version VersionOne = new Version(1, 0);
		public static readonly Version VersionOneDotOne = new Version(1, 1);
		public static readonly Version VersionOneDotTwo = new Version(1, 2);
		public static readonly Version VersionOneDotThree = new Version(1, 3);
		public static readonly Version VersionOneDotFour = new Version(1, 4);

		/// <summary>
		/// Yields the constants from oldest to newest, each comparing greater than the one before
		/// it.
		/// </summary>
		public static IEnumerable<Version> History {
			get {
				yield return InitialVersion;
				yield return VersionOne;
				yield return VersionOneDotOne;
				yield return VersionOneDotTwo;
				yield return VersionOneDotThree;
				yield return VersionOneDotFour;
			}
		}
	}
}
