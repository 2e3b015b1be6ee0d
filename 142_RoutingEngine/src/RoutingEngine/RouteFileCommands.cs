/*
 * Provides the FILE console command, which loads the router's routes from an XML file or saves
 * them to one, depending on whether the action argument is 'r' or 'w'.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Diagnostics;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
	/// <summary>
	/// Contains the command that reads or writes all routes from or to a file.
	/// </summary>
	internal sealed class RouteFileCommands
	{
		private readonly Router router;

		public RouteFileCommands(Router router)
		{
			this.router = router;
		}

		public Cmd FileCmd
		{
			get
			{
				return new("FILE", "Read or write all routes from/to file.", OnFile, new MandatoryArgument("action", "Either 'r' for read or 'w' for write"), new MandatoryArgument("filepath", "Path of xml file to read from or write to."));
			}
		}

		private void OnFile(UserArgumentValues arguments)
		{
			try
			{
				// When no file path value is obtained, the command does nothing and prints
				// nothing.
				if (arguments.GetValueForArgument("filepath", out string? filepath))
				{
					arguments.GetValueForArgument("action", out string? action);

					// The route file is disposed when the enclosing if block ends, whichever
					// branch of the switch ran.
					using var routeFile = new RouteTableFile(this.router);
					switch (action)
					{
						case "r":
							if (!routeFile.LoadRoutes(filepath))
								Console.WriteLine("Failed to load routes from path \"{0}\"", filepath);

							break;

						case "w":
							if (!routeFile.SaveRoutes(filepath))
								Console.WriteLine("Failed to write routes to path \"{0}\"", filepath);

							break;

						// Any action other than exactly lowercase "r" or "w" only prints a hint,
						// and nothing is read or written.
						default:
							Console.WriteLine("Read the manual");
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(@" Encountered an error: {0}", ex.Message);
			}
		}
	}
}
