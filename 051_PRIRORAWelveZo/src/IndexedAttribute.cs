/*
 * Attribute carrying an IsIndexed flag that defaults to true when given no argument.
 */
using System;

namespace PRIRORA.WelveZo {
	public class IndexedAttribute : Attribute {
		public IndexedAttribute(bool isIndexed = true) {
			m_isIndexed = isIndexed;
		}

		public bool IsIndexed {
			get {
				return m_isIndexed;
			}
		}

		private readonly bool m_isIndexed;
	}
}
