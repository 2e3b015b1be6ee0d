/*
 * Keeps generic-function settings in one per-user file shared by all instances: the static
 * constructor registers the USGS LOAD and SAVE interpreter commands, makes sure the per-user
 * hidden data directory exists, and creates the shared file storage named after the executable.
 * Each new instance adds itself to that shared storage, and loading and saving are done on it.
 */
using System;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.GenericFunctionLib;

public class UserStorageGenericStorage : FileStorageGenericStorage
{
	private static readonly SeverityTraceSource traceSourceFileStorage = new(nameof(UserStorageGenericStorage), System.Diagnostics.SourceLevels.Information);
	private static readonly FileStorage userFileStorage;

	static UserStorageGenericStorage()
	{
		RegisterCommands();

		// A failure to create the directory is only traced, so the file storage is still created.
		try
		{
			Directory.CreateDirectory(SystemFilePaths.ProductPerUserHiddenDataDir);
		}
		catch (Exception e)
		{
			traceSourceFileStorage.TraceEvent(System.Diagnostics.TraceEventType.Error,
			                                  "Unable to create product user data directory with {0}", e);
		}
		userFileStorage = new FileStorage(new SeverityTraceSource(nameof(UserStorageGenericStorage) + ".FileStorage", System.Diagnostics.SourceLevels.Information), Path.Combine(
			SystemFilePaths.ProductPerUserHiddenDataDir, ProcessUtil.ExecutableName + "UserStorage" + ".cfg")
		);
	}

	private static void RegisterCommands()
	{
		CmdLevel command = new("USGS", "User Storage Generic Storage");
		command.AddCmd(new Cmd("LOAD", "Loads all settings associated with USGS", LoadCommand));
		command.AddCmd(new Cmd("SAVE", "Saves all settings associated with USGS", SaveCommand));
		Singleton<Interp>.Instance.AddCmd(command);
	}

	public UserStorageGenericStorage(GenericFunction genericFunction): base(genericFunction)
	{
		userFileStorage.Add(this);
	}

	protected override FileStorage GetFileStorage()
	{
		return userFileStorage;
	}

	public static void LoadValuesFromFile()
	{
		// Same load as the LOAD command, for callers in code.
		userFileStorage.LoadValuesFromFile(null);
	}

	private static void LoadCommand()
	{
		userFileStorage.LoadValuesFromFile(null);
	}

	private static void SaveCommand()
	{
		userFileStorage.SaveValuesToFile(null);
	}
}
