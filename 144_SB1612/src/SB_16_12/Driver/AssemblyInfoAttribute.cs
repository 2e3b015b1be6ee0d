/*
 * An attribute that takes one string argument, which its constructor ignores.
 */
using System;
using JetBrains.Annotations;

namespace SB_16_12.Driver {
	internal class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string _) {
		}
	}
}
