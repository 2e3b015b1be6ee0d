/*
 * Attribute flagging a ParameterId as looked up by ownership domain, defaulting to true. It feeds
 * IsDereferencedByOwnershipDomain, which makes ComponentId.Build require a domain.
 */
using System;

namespace PRIRORA.WelveZo {
	public sealed class DereferencedByOwnershipDomainAttribute : Attribute {
		public DereferencedByOwnershipDomainAttribute(bool isDereferencedByOwnershipDomain = true) {
			m_isDereferencedByOwnershipDomain = isDereferencedByOwnershipDomain;
		}

		public bool IsDereferencedByOwnershipDomain {
			get {
				return m_isDereferencedByOwnershipDomain;
			}
		}

		private readonly bool m_isDereferencedByOwnershipDomain;
	}
}
