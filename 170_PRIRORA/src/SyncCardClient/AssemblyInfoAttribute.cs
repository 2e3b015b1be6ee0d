using System;

namespace SyncCardClient
{
	/// <summary>
	///		Required class declaration to clear VC++ warning
	///		99001 : ambiguity between 'symbol1' and 'symbol2'.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str){}
	}

}
