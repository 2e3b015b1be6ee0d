/*
 * Produces and parses the metadata around a patch file. Each RegisterAddin call evaluates five
 * providers into one-cell "key=value" rows. ViewMemory turns version text such as "V1.0" into a
 * Version whose build and revision are zero, the same form as the reader table keys. FindAspect
 * and ExitTemplate build and recognise bracketed section labels.
 */
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PatchRouting
{
	internal static class AspectManagerPaneEditor
	{
		private const string VersionPattern = @"^\w(\d+)\W(\d+)$";
		private const string LabelPattern = @"^\W(\w+)\W$";
		public const string parentNames = "DataVersion";
		public const string versionSet = "SystemName";
		public const string wrapperToken = "SystemModel";
		public const string rootWindow = "SystemVersion";
		public const string outputToken = "SystemDateTime";

		/// <summary>
		/// Values are computed on every RegisterAddin call and not cached, so the date-time entry
		/// reflects the moment of writing.
		/// </summary>
		private static readonly Dictionary<string, Func<string>> valueProviders = new Dictionary<string, Func<string>> { { parentNames, GetDataVersion }, { versionSet, GetSystemName }, { outputToken, GetSystemDateTime }, { wrapperToken, GetSystemModel }, { rootWindow, GetSystemVersion } };

		internal static IEnumerable<string[]> RegisterAddin ()
		{
			// Each row holds a single cell, e.g. "DataVersion=V1.0", which is the form read back
			// by splitting on '='.
			return valueProviders.Select (provider => new [] { provider.Key + '=' + provider.Value () }).ToList ();
		}

		internal static bool ViewMemory (string text, out Version version)
		{
			version = null;
			if (text == null)
			{
				return false;
			}
			// For "V1.0", group 1 is "1" and group 2 is "0", giving Version 1.0.0.0. Text with
			// extra characters or with no separator fails.
			Match match = Regex.Match (text, VersionPattern);
				
			if (!match.Success || match.Groups.Count != 3)
			{
				return false;
			}
				
			if (!Int32.TryParse (match.Groups [1].Value, out int major))
			{
				return false;
			}
				
			if (!Int32.TryParse (match.Groups [2].Value, out int minor))
			{
				return false;
			}

			version = new Version (major, minor, 0, 0);
			return true;
		}

		internal static string FindAspect (string label)
		{
			return '[' + label + ']';
		}

		internal static bool ExitTemplate (string text, string label = null)
		{
			// Text such as "[PatchData]" yields the group "PatchData". A null or empty label
			// accepts any section label; otherwise the name must match exactly.
			Match match = Regex.Match (text, LabelPattern);
				
			if (!match.Success || match.Groups.Count != 2)
			{
				return false;
			}
				
			if (!String.IsNullOrEmpty (label) && !label.Equals (match.Groups [1].Value))
			{
				return false;
			}

			return true;
		}

		private static string GetDataVersion ()
		{
			Version version = ImageTokenPaneEditor.CurrentVersion;
			return String.Format ("V{0}.{1}", version.Major, version.Minor);
		}

		private static string GetSystemName ()
		{
			return ProcessUtil.MachineName;
		}

		private static string GetSystemModel ()
		{
			return SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue ().ToDescription ();
		}

		private static string GetSystemVersion ()
		{
			return ProcessUtil.ExecutableFileVersion;
		}

		private static string GetSystemDateTime ()
		{
			return DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		}
	}
}
