/*
 * Attribute flagging a ParameterId to bypass buffering; it defaults to true, and
 * ParameterIdHelpers.ShouldBypassBuffering reads it.
 */
using System;

namespace PRIRORA.WelveZo {
	public class BypassBufferingAttribute : Attribute {
		public BypassBufferingAttribute(bool shouldBypassBuffering = true) {
			m_shouldBypassBuffering = shouldBypassBuffering;
		}

		public bool ShouldBypassBuffering {
			get {
				return m_shouldBypassBuffering;
			}
		}

		private readonly bool m_shouldBypassBuffering;
	}
}
