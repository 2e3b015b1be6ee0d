/*
 * Builds the version rows for 023, 053 and 041 cards by comparing each card's current version with
 * the required version from the catalogue. The three public methods fix the title, component and
 * card number, and CreateVersionData picks the status text and whether an update is offered.
 */
using System.Globalization;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.IO;

namespace AudioEngine
{
	internal class DriveType : IBuildsFirmwareVersionData
	{
		private readonly RequiredVersionsCatalogue requiredVersions;

		private RequiredVersionsCatalogue RequiredVersionsCatalogue => requiredVersions;

		public DriveType(RequiredVersionsCatalogue requiredVersions)
		{
			this.requiredVersions = requiredVersions;
		}

		public VersionData Get023VersionData(VersionedComponentInfo info, int cardNum)
		{
			string title = info.DeviceName + " 023 Card ";
			// The 023 row always uses card number 1, and its local flag picks the local or
			// external component.
			int cardNumber = 1;
			int nodeId = info.Connector;
			return CreateVersionData(title, info.IsLocal ? VersionedComponent.Card023Local : VersionedComponent.Card023External, info.CurrentVersion, info.IsLocal, nodeId, info.DaisyChainIndex, cardNumber);
		}

		public VersionData Get053VersionData(VersionedComponentInfo info, int cardNum)
		{
			string title = info.DeviceName + " 053 Card " + (cardNum + 1);
			// 053 card numbers start at 3: cardNum 0 gives title "... 053 Card 1" and card number
			// 3, and cardNum 1 gives "2" and 4.
			int cardNumber = 3 + cardNum;
			return CreateVersionData(title, VersionedComponent.Card053, info.CurrentVersion, isLocal: false, info.Connector, info.DaisyChainIndex, cardNumber);
		}

		public VersionData Get041VersionData(VersionedComponentInfo info)
		{
			string title = info.DeviceName + " 041 Card";
			return CreateVersionData(title, VersionedComponent.Card041, info.CurrentVersion, isLocal: false, info.Connector, info.DaisyChainIndex, 0);
		}

		private VersionData CreateVersionData(string title, VersionedComponent component, int currentVersion, bool isLocal, int nodeId, int daisyChainIndex, int cardNumber)
		{
			string currentVer = string.Empty;
			string fileVer = string.Empty;
			// A required version of 0 means there is no update file; this check comes before the
			// current version check, so both strings stay empty.
			int requiredVersion = RequiredVersionsCatalogue.GetRequiredVersion(component);
			if (requiredVersion == 0)
			{
				return new VersionData(title, currentVer, fileVer, "Error: Missing update file", false, "Update", nodeId, daisyChainIndex, cardNumber, null);
			}
			fileVer = requiredVersion.ToString(CultureInfo.InvariantCulture);
			// A current version of 0 means the card reported none; the required version is still
			// shown.
			if (currentVersion == 0)
			{
				return new VersionData(title, currentVer, fileVer, "Error: No current version", false, "Update", nodeId, daisyChainIndex, cardNumber, null);
			}
			currentVer = currentVersion.ToString(CultureInfo.InvariantCulture);
			if (currentVersion == requiredVersion)
			{
				return new VersionData(title, currentVer, fileVer, "Up to date", false, "Update", nodeId, daisyChainIndex, cardNumber, null);
			}
			// The only row that offers the update. Any mismatch reaches it, higher or lower, e.g.
			// current 12 and required 14 give "12", "14" and the update enabled.
			return new VersionData(title, currentVer, fileVer, "Press and hold button to start update (refer to install notes)", true, "Update", nodeId, daisyChainIndex, cardNumber, null);
		}
	}
}
