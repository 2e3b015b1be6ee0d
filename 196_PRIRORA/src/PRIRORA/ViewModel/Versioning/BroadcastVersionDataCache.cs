/*
 * Implements the version cache for a fixed set of console components, each starting with an empty
 * version list. When the process runs on Windows Embedded, the constructor stores an operating
 * system entry through the base ProcessReceivedVersions path. The base class reads and replaces
 * lists through UniqueComponentVersions. AddToTable copies every stored version into a table while
 * holding the shared lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel.Versioning
{
    public class BroadcastVersionDataCache : ConsoleVersionDataCache
    {
        #region Constructors (1) 

        /// <summary>
        /// Instance field initializers run before this body, so the component dictionary already
        /// exists when the operating system entry is stored.
        /// </summary>
        public BroadcastVersionDataCache()
        {
            AddWindowsEmbeddedDataIfRequired();
        }

        #endregion Constructors 

        #region Fields (2) 

        private static readonly SeverityTraceSource ms_traceSource = new GuiSeverityTraceSource(
                "BroadcastVersionDataCache",
                SourceLevels.Information);
        /// <summary>
        /// These keys are the only components the base class accepts; any other component makes
        /// ProcessReceivedVersions throw ArgumentException. A repeated entry here would make
        /// ToDictionary throw, and each key gets its own empty list.
        /// </summary>
        private readonly Dictionary<VersionedComponent, List<VersionData>> m_uniqueComponentVersions = new[]
				{
					VersionedComponent.WindowsEmbedded,
					VersionedComponent.ControlSoftware,
					VersionedComponent.MeterBridgeSoftware,
					VersionedComponent.MainDspSoftware,
					VersionedComponent.BackupDspSoftware,
					VersionedComponent.TileFirmware,
                    VersionedComponent.KvmCardFirmware,
					VersionedComponent.MainDsp120CardFirmware,
					VersionedComponent.BackupDsp120CardFirmware,
					VersionedComponent.External151Card1Firmware,
					VersionedComponent.External151Card2Firmware,
					VersionedComponent.External151Card3Firmware,
					VersionedComponent.External151Card4Firmware,
					VersionedComponent.External151Card5Firmware,
					VersionedComponent.External151Card6Firmware,
					VersionedComponent.MainDspD124Card1Firmware,
					VersionedComponent.MainDspD124Card2Firmware,
					VersionedComponent.MainDspD124Card3Firmware,
					VersionedComponent.MainDspD124Card4Firmware,
					VersionedComponent.MainDspD124Card5Firmware,
					VersionedComponent.MainDspD124Card6Firmware,
					VersionedComponent.BackupDspD124Card1Firmware,
					VersionedComponent.BackupDspD124Card2Firmware,
					VersionedComponent.BackupDspD124Card3Firmware,
					VersionedComponent.BackupDspD124Card4Firmware,
					VersionedComponent.BackupDspD124Card5Firmware,
					VersionedComponent.BackupDspD124Card6Firmware,
					VersionedComponent.SyncCardFirmware,
					VersionedComponent.SyncCardCoreFirmware

				}.ToDictionary(
					x => x,
					_ => new List<VersionData>());

        #endregion Fields 

        #region Properties (1) 

        /// <summary>
        /// The base class looks up, compares and replaces entries through this property, always
        /// against the same dictionary instance.
        /// </summary>
        protected override Dictionary<VersionedComponent, List<VersionData>>
            UniqueComponentVersions
        {
            get { return m_uniqueComponentVersions; }
        }

        #endregion Properties 

        #region Methods (2) 

        // Private Methods (1) 

        private void AddWindowsEmbeddedDataIfRequired()
        {
            // On any other platform the WindowsEmbedded entry stays an empty list and contributes
            // no rows.
            if (ProcessUtil.IsRunningOnWindowsEmbedded)
            {
                // The version is converted to a string once, and that same string fills both
                // version arguments of the row.
                var currentVersion = TempestUtils.ProcessUtil.WindowsEmbeddedVersion(ms_traceSource)
                           .ToString();
                var versionData = new VersionData("Operating System", currentVersion, currentVersion,
                                                  "Up to date", false, "Update", 0, 0, 0);
                // Goes through the same comparison, trace and OnDataChanged path as versions
                // received from elsewhere.
                ProcessReceivedVersions(VersionedComponent.WindowsEmbedded, new List<VersionData> {
                    versionData
                });
            }
        }

        public override void AddToTable(VersionDataTable dataTable)
        {
            // Taking the same lock as the base class's list replacement keeps the dictionary from
            // changing while it is being enumerated.
            lock (Lock)
            {
                // Entries whose list is null are skipped rather than enumerated.
                foreach (var pair in 
                            UniqueComponentVersions
                            .Where(x => x.Value != null))
                {
                    var versionedComponent = pair.Key;
                    foreach (var versionData in pair.Value)
                    {
                        // One row is added per version, in the order each list holds them.
                        dataTable.AddRow(versionedComponent, versionData, true);
                    }
                }
            }
        }
        #endregion Methods 
    }
}
