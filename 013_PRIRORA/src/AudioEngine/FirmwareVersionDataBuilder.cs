/*
 * Builds the firmware status rows shown for I/O cards by comparing a card's reported version with
 * the required version held in a RequiredVersionsCatalogue. Each public getter fixes a caption, a
 * catalogue component and a row index, then hands off to CreateVersionData. That method checks the
 * required version first, then the current version, then whether they are equal. Only a known,
 * mismatched pair produces a row whose fifth VersionData argument is true.
 */
using System.Globalization;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.IO;

namespace AudioEngine
{
	internal class FirmwareVersionDataBuilder : IBuildsFirmwareVersionData
	{

		#region Construction

		public FirmwareVersionDataBuilder(RequiredVersionsCatalogue requiredVersionsCatalogue)
		{
			RequiredVersionsCatalogue = requiredVersionsCatalogue;
		}

		#endregion

		#region Attributes

		private RequiredVersionsCatalogue RequiredVersionsCatalogue { get; }

		#endregion

		/// <summary>
		/// The row index is fixed at 1. The catalogue entry is Card023Local or Card023External,
		/// chosen by info.IsLocal.
		/// </summary>
		public VersionData Get023VersionData(VersionedComponentInfo info, int cardNum)
		{
			string caption = info.DeviceName + " 023 Card ";
			const int index = 1;
			VersionedComponent versionComponent = (info.IsLocal)?VersionedComponent.Card023Local:VersionedComponent.Card023External;
			return CreateVersionData(caption, versionComponent, info.CurrentVersion, info.IsLocal, info.Connector, info.DaisyChainIndex, index);
		}
		public VersionData Get053VersionData(VersionedComponentInfo info, int cardNum)
		{
			string caption = info.DeviceName + " 053 Card " + (cardNum + 1);
			// Each 053 card gets its own row after the fixed rows. For example, cardNum 0 gives
			// index 3 and the caption suffix "Card 1", and cardNum 2 gives index 5 and "Card 3".
			int index = 3 + cardNum;
			return CreateVersionData(caption, VersionedComponent.Card053, info.CurrentVersion, false, info.Connector, info.DaisyChainIndex, index);
		}

		public VersionData Get041VersionData(VersionedComponentInfo info)
		{
			string caption = info.DeviceName + " 041 Card";
			const int index = 0;
			return CreateVersionData(caption, VersionedComponent.Card041, info.CurrentVersion, false, info.Connector, info.DaisyChainIndex, index);
		}

		private VersionData CreateVersionData(string caption, VersionedComponent component, int currentVersion, bool isLocal, int connector, int daisyChainIndex, int index)
		{
			string currentVersionString = string.Empty;
			string requiredVersionString = string.Empty;

			// Throws ArgumentOutOfRangeException when the catalogue has no entry for the
			// component, which happens whenever the catalogue was built empty.
			int requiredVersion = RequiredVersionsCatalogue.GetRequiredVersion(component);
			// The required version is checked before the current one, so a missing update file is
			// reported even when the current version is also unknown, with both version strings
			// left empty.
			if (requiredVersion == RequiredVersionsCatalogue.UnknownVersion)
			{
				return new VersionData(caption, currentVersionString, requiredVersionString, "Error: Missing update file", false, "Update", connector, daisyChainIndex, index, null);
			}
			requiredVersionString = requiredVersion.ToString(CultureInfo.InvariantCulture);

			if (currentVersion == RequiredVersionsCatalogue.UnknownVersion)
			{
				// Here the required version string is filled in but the current version string is
				// still empty.
				return new VersionData(caption, currentVersionString, requiredVersionString, "Error: No current version", false, "Update", connector, daisyChainIndex, index, null);
			}
			currentVersionString = currentVersion.ToString(CultureInfo.InvariantCulture);

			if (currentVersion == requiredVersion)
			{
				return new VersionData(caption, currentVersionString, requiredVersionString, "Up to date", false, "Update", connector, daisyChainIndex, index, null);
			}

			// Reached only when both versions are known and differ, whether the card is older or
			// newer. This is the only case that passes true.
			return new VersionData(caption, currentVersionString, requiredVersionString, "Press and hold button to start update (refer to install notes)", true, "Update", connector, daisyChainIndex, index, null);
		}
	}
}
