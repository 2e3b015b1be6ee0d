/*
 * Attribute flagging a ParameterId as using a stateless stream, defaulting to true;
 * UsesStatelessStream reads it.
 */
using System;

namespace PRIRORA.WelveZo {
	public class StatelessStreamAttribute : Attribute {
		public StatelessStreamAttribute(bool isStatelessStream = true) {
			m_isStatelessStream = isStatelessStream;
		}

		public bool IsStatelessStream {
			get {
				return m_isStatelessStream;
			}
		}

		private readonly bool m_isStatelessStream;
	}
}
