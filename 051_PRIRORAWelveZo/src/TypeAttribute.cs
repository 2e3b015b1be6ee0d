/*
 * Attribute that carries one Type, supplied at construction.
 */
using System;

namespace PRIRORA.WelveZo {
	public class TypeAttribute : Attribute {
		public TypeAttribute(Type type) {
			m_type = type;
		}

		public Type Type {
			get {
				return m_type;
			}
		}

		private readonly Type m_type;
	}
}
