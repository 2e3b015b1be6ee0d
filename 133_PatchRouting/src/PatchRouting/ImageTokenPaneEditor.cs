using System;

namespace PatchRouting
{
	internal static class ImageTokenPaneEditor
	{
		public static Version CurrentVersion
		{
			get
			{
				return currentVersion;
			}
		}

		private const int MajorVersion = 1;
		private const int MinorVersion = 0;
		private const int BuildVersion = 0;
		public const string versionSet = "Information";
		public const string wrapperToken = "PatchData";
		/// <summary>
		/// Used as the data version written to files and as the key for choosing a reader, so
		/// changing it makes existing files unreadable until a matching reader is added.
		/// </summary>
		private static readonly Version currentVersion = new Version (MajorVersion, MinorVersion, BuildVersion, 0);
	}
}
