/*
 * Console command that either prints whether local IO is fitted or sets that state through the
 * ImageQueue singleton, depending on whether its single optional argument was supplied.
 */
using System;
using System.Globalization;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
	static internal class LocalIoFittedCommand
	{
		 private const string ArgumentName = "Local IO Fitted";

		/// <summary>
		/// Configures whether local IO is fitted.
		/// </summary>
		 public static Cmd Command
		 {
		 	 get { return new Cmd("LocalIOFitted", @"Configures the local IO fitted state. Omit all arguments to see the current configuration.", 
		 		                    OnLocalIoFitted, new OptionalArgument(ArgumentName, "'t' if fitted, 'f' if not.")); }
		 }

		 private static void OnLocalIoFitted(UserArgumentValues arguments)
		 {
		 	 string value;

		 	 if (!arguments.GetValueForArgument(ArgumentName, out value))
		 	 {
		 		 Console.WriteLine(string.Format("Local IO fitted: {0}", Singleton<ImageQueue>.Instance.PublishStore()));
		 		 return;
		 	 }

		 	 // The first letter is matched case-insensitively, so "t" or "True" sets fitted and
		 	 // "f" or "no-f" clears it. Since no string starts with both letters, the flags are
		 	 // equal only when neither matches, for example on an empty or "yes" input, and that
		 	 // case is rejected.
		 	 bool fitted = value.StartsWith("t", true, CultureInfo.InvariantCulture);
		 	 bool notFitted = value.StartsWith("f", true, CultureInfo.InvariantCulture);

		 	 if (fitted == notFitted)
		 	 {
		 		 Console.WriteLine("Invalid input: use 't' if fitted, or 'f' if not fitted.");
		 		 return;
		 	 }

		 	 Singleton<ImageQueue>.Instance.FreeConfig(fitted);
		 	 Console.WriteLine(string.Format("Local IO fitted set to {0}", fitted));
		 }
	}
}
