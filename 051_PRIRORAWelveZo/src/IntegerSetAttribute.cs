using System;

using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo {
	public class IntegerSetAttribute : Attribute {
		public IntegerSetAttribute(params int[] ints) {
			PriroraAssert.Assert(ints != null);
			m_ints = ints;
		}

		public int[] Ints {
			get {
				// Returns a copy so callers cannot change the stored set.
				return (int[])m_ints.Clone();
			}
		}

		/// <summary>
		/// Default int to be set for auto setting, when needed
		/// </summary>
		public virtual int? DefaultInt {
			get {
				return null;
			}
		}

		private readonly int[] m_ints;
	}
}
