/*
 * Holds the required firmware version for each card component, read once when the catalogue is
 * built. In live-family builds, one version file is read per component. Otherwise the dictionary
 * stays empty and every lookup throws. A value of 0 means unknown and is returned whenever a file
 * can't be accessed or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Options;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;

namespace PRIRORA.AudioEngineLib.IO
{
	public enum VersionedComponent
	{
		Card023Local,
		Card023External,
		Card041,
		Card053
	}

	public class RequiredVersionsCatalogue
	{
		/// <summary>
		/// A version file that actually contains 0 can't be told apart from a missing one.
		/// </summary>
		public const int UnknownVersion = 0;
		public const string FirmwareVersionFile023Local = "\\Firmware023\\Firmware023Local_version.txt";

		private static readonly SeverityTraceSource Trace = new SeverityTraceSource("RequiredVersionsCatalogue");

		private readonly Dictionary<VersionedComponent, int> requiredVersions;
 
		/// <summary>
		/// These paths are relative and start with a backslash. UpdateFileAccess.BuildFilePath
		/// resolves them into full paths.
		/// </summary>
		private static readonly Dictionary<VersionedComponent, string> versionFilePaths = new Dictionary<VersionedComponent, string>
		{
			{VersionedComponent.Card023Local, FirmwareVersionFile023Local},
			{VersionedComponent.Card023External, "\\Firmware023\\Firmware023External_version.txt"},
			{VersionedComponent.Card041, "\\Firmware041\\Firmware041_version.txt"},
			{VersionedComponent.Card053, "\\Firmware053\\Firmware053_version.txt"}
		};

		public RequiredVersionsCatalogue()
		{
			if (Options.Options.IsLiveFamily)
			{
				// Reads all four files immediately, so later changes to the files are not picked
				// up by this instance.
				requiredVersions = versionFilePaths.ToDictionary(pair => pair.Key, pair => ReadRequiredVersion(pair.Value));
			}
			else
			{
				requiredVersions = new Dictionary<VersionedComponent, int>();
			}
		}

		public int GetRequiredVersion(VersionedComponent versionedComponent)
		{
			// An absent component is an error rather than UnknownVersion, which separates a build
			// with no catalogue from a missing file.
			if (!requiredVersions.ContainsKey(versionedComponent))
			{
				throw new ArgumentOutOfRangeException(nameof(versionedComponent));
			}
			return requiredVersions[versionedComponent];
		}

		private static int ReadRequiredVersion(string relativeFilePath)
		{
			if (ProcessUtil.AccessUpdateFiles)
			{
				string filePath = UpdateFileAccess.BuildFilePath(relativeFilePath);
				try
				{
					using (StreamReader reader = new StreamReader(filePath))
					{
						// The first line is skipped and the version is taken from the second. A
						// file with only one line yields null and so UnknownVersion. Text that
						// int.Parse rejects is caught below, logged, and also becomes
						// UnknownVersion.
						reader.ReadLine();
						string firmwareVersion = reader.ReadLine();
						return (firmwareVersion != null) ? int.Parse(firmwareVersion) : UnknownVersion;
					}
				}
				catch (Exception exception)
				{
					Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", filePath, exception.Message);
				}
			}
			return UnknownVersion;
		}
	}
}
