using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;

// ReSharper disable once CheckNamespace
namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// Extension methods for <see cref="ServerCommand"/>
	/// </summary>
	public static class ServerCommandEx
	{
		/// <summary>
		/// Find the <see cref="CommandType"/> associated with the specified <see cref="ServerCommand"/> instance.
		/// <para>Note that this depends on knowing the exact number and class of all server commandes created and enumerated by the <see cref="CommandType"/>
		/// enumeration.</para> 
		/// </summary>
		/// <param name="cmd">Command instance</param>
		/// <returns>The command type.</returns>
		public static CommandType GetCommandType(this ServerCommand cmd)
		{
			// Exact type comparison, so subclasses of these commands are not recognised and fall
			// through to the exception.
			Type myType = cmd.GetType();
			if (myType == typeof(CheckClientsUnsavedCommand))
				return CommandType.CheckClientsUnSavedConfig;
			if (myType == typeof(LoadAllClientsCommand))
				return CommandType.LoadAllClientsConfiguration;
			if (myType == typeof(RestoreClientCommand))
				return CommandType.RestoreClientsConfiguration;
			if (myType == typeof(SaveAllClientsZipCommand))
				return CommandType.SaveConfigurationAs;
			if (myType == typeof(SaveAllClientsBgndCommand))
				return CommandType.SaveAllClientsConfiguration;
			if (myType == typeof(ClearAllClientsCommand))
				return CommandType.ClearAllClientsConfiguration;
			if (myType == typeof(SafeShutdownAllClientsCommand))
				return CommandType.SafeShutdownAllClients;
			if (myType == typeof(CopyClientCommand))
				return CommandType.CopyClientConfig;
			if (myType == typeof(ConsoleConfigurationWaitCommand))
				return CommandType.ConsoleConfigurationWaitCommand;
			// Every new ServerCommand class needs a branch here and a matching CommandType value,
			// or callers get this exception.
			throw new ArgumentException(string.Format("GetCommandType: Unknown command type {0}", myType), "myType");
		}
	}
}
