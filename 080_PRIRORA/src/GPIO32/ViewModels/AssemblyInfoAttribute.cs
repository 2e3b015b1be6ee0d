/*
 * Declares an attribute whose constructor takes a string and discards it.
 */
namespace GPIO32.ViewModels {
	using System.Runtime.CompilerServices;
	
	internal class AssemblyInfoAttribute : System.Attribute {
		
		public AssemblyInfoAttribute(string str) {
		}
	}
}
