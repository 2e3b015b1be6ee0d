namespace A16_D16.ViewModels
{
	/// <summary>
	/// AssemblyInfoAttribute - Placeholder
	/// </summary>
	internal class AssemblyInfoAttribute : System.Attribute
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
} // namespace A16_D16.ViewModels
