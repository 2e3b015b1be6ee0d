/*
 * Attribute carrying one bool fixed at construction and read back through Value.
 */
using System;

namespace PRIRORA.WelveZo {
	public sealed class BoolValueAttribute : Attribute {
		public BoolValueAttribute(bool value) {
			m_value = value;
		}

		public bool Value {
			get {
				return m_value;
			}
		}

		private readonly bool m_value;
	}
}
