namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// Makes the necessary wait element to be added on the queue
	/// to hold other elements while user is doing console configuration
	/// </summary>
	public class ConsoleConfigurationWaitCommand : ServerCommand
	{

		/// <summary>
		/// Create the consoleConfiguration wait command
		/// </summary>
		public ConsoleConfigurationWaitCommand()
			: base("Console Configuration wait command", UtilsLib.Singleton<Project>.Instance.Server.Clients.ResetSyncAndGetActiveProxyClients())
		{

		}

		/// <summary>
		/// Create a new command that will put an element in the queue creating wait period
		/// </summary>
		protected override void CreateMainWorkElement()
		{
			// The wait element holds later queue elements until console configuration ends.
			MainWorkElement = new ConsoleConfigWaitWorkElement(JobId, Description);
		}
	}
}
