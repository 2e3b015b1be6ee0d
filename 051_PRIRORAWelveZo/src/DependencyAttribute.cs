/*
 * Attribute naming one ParameterId that the marked entry depends on; AllowMultiple lets an entry
 * list several.
 */
using System;

namespace PRIRORA.WelveZo {
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class DependencyAttribute : Attribute {
		public DependencyAttribute(ParameterId parameterId) {
			m_parameterId = parameterId;
		}

		public ParameterId ParameterId {
			get {
				return m_parameterId;
			}
		}

		private readonly ParameterId m_parameterId;
	}
}
