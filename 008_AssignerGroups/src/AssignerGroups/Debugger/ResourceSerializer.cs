namespace AssignerGroups.Debugger
{
	/// <summary>
	/// A command that can be executed
	/// </summary>
	internal interface XmlFileInfo
	{
		/// <summary>Execute the command</summary>
		void ResolveTreeNode();
	}
}
