namespace A16_D16.Driver
{
	using System;

	// ReSharper disable once ArrangeTypeMemberModifiers
	// ReSharper disable once UnusedMember.Local
	// ReSharper disable once UnusedParameter.Local
	class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// The argument is ignored and the constructor has no body, so applying the attribute only
		/// tags the assembly.
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
