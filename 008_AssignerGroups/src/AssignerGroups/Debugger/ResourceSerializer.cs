namespace AssignerGroups.Debugger
{
	/// <summary>
	/// A command that can be executed
	/// </summary>
	internal interface ResourceSerializer
	{
		/// <summary>Execute the command</summary>
		void ConnectDevice();
	}
}
