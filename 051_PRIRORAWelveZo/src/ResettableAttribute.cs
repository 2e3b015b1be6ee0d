/*
 * Attribute flagging a ParameterId as resettable, defaulting to true;
 * ParameterIdHelpers.IsResettable reads it.
 */
using System;

namespace PRIRORA.WelveZo {
	public class ResettableAttribute : Attribute {
		public ResettableAttribute(bool isResettable = true) {
			m_isResettable = isResettable;
		}

		public bool IsResettable {
			get {
				return m_isResettable;
			}
		}

		private readonly bool m_isResettable;
	}
}
