/*
 * Builds version-display controls and update controls for a set of versioned components, and turns
 * a user's update request into a message on the matching update control. The constructor gives the
 * base updater a BroadcastVersionDataCache, and every version list control reads from it through
 * the BroadcastVersionDataCache property. ConfigureAssignerControls pairs each control with a
 * network function id and registers every pair with the shared assigner. It also stores each
 * update control in a private property. DoUpdate later maps a component specifier to a
 * VersionedComponent and sends on the stored control for it, so it relies on
 * ConfigureAssignerControls having set that property first.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner.Versioning;
using AssignerFunctionLocation = PRIRORA.NetworkTypes.AssignerFunctionLocation;

#endregion

namespace PRIRORA.ViewModel.Versioning
{
    /// <summary>
    /// Updater whose components are the VersionedComponent enum values. Each updatable component
    /// has one DoUpdateAssignerControl property, which configuration fills and DoUpdate uses.
    /// </summary>
    public class BroadcastUpdater : ConsoleUpdater
    {
        #region Constructor

        /// <summary>
        /// The cache is created here so the base class holds a BroadcastVersionDataCache. The
        /// BroadcastVersionDataCache property depends on this, because its cast gives null for any
        /// other cache type.
        /// </summary>
        public BroadcastUpdater()
            : base(new BroadcastVersionDataCache())
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// One trace source, named after the class, is shared by all instances. DoUpdate writes one
        /// information message through it for each update request.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new GuiSeverityTraceSource("BroadcastUpdater", SourceLevels.Information);

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        /// Tells the base class which enum the component specifiers belong to. It matches the type
        /// that DoUpdate passes to VersionDataTable.GetComponent.
        /// </summary>
        public override Type VersionedComponentType
        {
            get { return typeof(VersionedComponent); }
        }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Each update control is set only inside ConfigureAssignerControls, as the key of its
        /// dictionary entry, and is null until then. DoUpdate must therefore not run for a
        /// component before its control has been set there.
        /// </summary>
        private DoUpdateAssignerControl ControlSoftwareUpdateControl { get; set; }

        /// <summary>
        /// Uses the same function names as the console control-software entries. Only the Display
        /// location sets the meter bridge bindings apart.
        /// </summary>
        private DoUpdateAssignerControl MeterBridgeSoftwareUpdateControl { get; set; }

        /// <summary>
        /// Bound with the one-argument function id builder, like the main DSP version entries.
        /// </summary>
        private DoUpdateAssignerControl MainDsp120CardUpdateControl { get; set; }

        /// <summary>
        /// Set only in the redundant-DSP branch, like every Backup property below. It stays null
        /// when SupportsRedundantDsp is false.
        /// </summary>
        private DoUpdateAssignerControl BackupDsp120CardUpdateControl { get; set; }

        /// <summary>
        /// Is sent a list holding the sub-index from the specifier rather than an empty payload;
        /// see UpdateTileFirmware.
        /// </summary>
        private DoUpdateAssignerControl TileFirmwareUpdateControl { get; set; }

        /// <summary>
        /// Bound at the tile-firmware location with UpdateProgress regularity and
        /// Min(UpdateProgress), the same values as its version entry.
        /// </summary>
        private DoUpdateAssignerControl KvmCardFirmwareUpdateControl { get; set; }

        /// <summary>
        /// The six External151 update controls share one function name. They differ only in the
        /// slot from ToRegular(ArrayOfSix, n), with n running from 0 to 5 for cards 1 to 6.
        /// </summary>
        private DoUpdateAssignerControl External151Card1FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl External151Card2FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl External151Card3FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl External151Card4FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl External151Card5FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl External151Card6FirmwareUpdateControl { get; set; }

        /// <summary>
        /// Every D124 update control, main and backup, is bound to the same one-argument
        /// D124CardFirmwareUpdate id. The card number appears only in their version entries and in
        /// the control names.
        /// </summary>
        private DoUpdateAssignerControl MainDspD124Card1FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl MainDspD124Card2FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl MainDspD124Card3FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl MainDspD124Card4FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl MainDspD124Card5FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl MainDspD124Card6FirmwareUpdateControl { get; set; }

        /// <summary>
        /// The backup D124 controls exist only when redundant DSP is supported, and they mirror the
        /// main D124 set one for one.
        /// </summary>
        private DoUpdateAssignerControl BackupDspD124Card1FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl BackupDspD124Card2FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl BackupDspD124Card3FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl BackupDspD124Card4FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl BackupDspD124Card5FirmwareUpdateControl { get; set; }

        private DoUpdateAssignerControl BackupDspD124Card6FirmwareUpdateControl { get; set; }

        /// <summary>
        /// Sync card update control. The sync card core has a version entry but no update control,
        /// so its version can only be shown.
        /// </summary>
        private DoUpdateAssignerControl SyncCardFirmwareUpdateControl { get; set; }

        /// <summary>
        /// Typed view of the cache given to the base class in the constructor. It is passed to
        /// every version list control so they all read from one cache.
        /// </summary>
        private BroadcastVersionDataCache BroadcastVersionDataCache
        {
            // The as cast gives null instead of throwing if the base class holds a cache of
            // another type.
            get { return VersionDataCache as BroadcastVersionDataCache; }
        }

        /// <summary>
        /// Where the version and update functions of the external boxes (the 151 cards and the D124
        /// cards) are held: on the DSP processor card that hosts the boxes, like its own.
        /// </summary>
        private const AssignerFunctionLocation ExternalBoxFunctionLocation = AssignerFunctionLocation.ProcessorCard;

        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates every version list control and update control, pairs each with the network
        /// function it tracks, and registers the pairs with the assigner. The backup DSP set is
        /// added only when the redundant DSP option is on. A second call builds new control objects
        /// and replaces the stored update controls.
        /// </summary>
        protected override void ConfigureAssignerControls()
        {
            // Each entry maps a control to the function id it binds. The main DSP entries use the
            // one-argument builder. The others pass a regularity, a regular value, a fourth number
            // and a location. External151 card n uses ToRegular(ArrayOfSix, n-1) with 0 as the
            // fourth number, so card 3 gets slot 2. D124 card n keeps Min(Singular) and puts n-1
            // in the fourth argument, so card 3 gets 2 there. Update controls are stored in their
            // properties inside the initializer itself.
            var functionIdDictionary = new Dictionary<AssignableControl, NetworkFunctionId>
            {
                {
                    new VersionDataListAssignerControl(VersionedComponent.ControlSoftware, "ControlSoftwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("ControlSoftwareVersionData", AssignerRegularity.SystemStart, 0, 0, AssignerFunctionLocation.Console)
                },
                {ControlSoftwareUpdateControl = BuildDoUpdateControl("ControlSoftwareUpdate"), BuildNetworkFunctionId("ControlSoftwareUpdate", AssignerRegularity.SystemStart, 0, 0, AssignerFunctionLocation.Console)},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MeterBridgeSoftware, "MeterBridgeSoftwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("ControlSoftwareVersionData", AssignerRegularity.SystemStart, 0, 0, AssignerFunctionLocation.Display)
                },
                {MeterBridgeSoftwareUpdateControl = BuildDoUpdateControl("MeterBridgeSoftwareUpdate"), BuildNetworkFunctionId("ControlSoftwareUpdate", AssignerRegularity.SystemStart, 0, 0, AssignerFunctionLocation.Display)},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspSoftware, "MainDspSoftwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspSoftwareVersionData")
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDsp120CardFirmware, "MainDsp120CardVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDsp120CardVersionData")
                },
                {MainDsp120CardUpdateControl = BuildDoUpdateControl("MainDsp120CardFirmwareUpdate"), BuildNetworkFunctionId("MainDsp120CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.TileFirmware, "TileFirmwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("TileFirmwareVersionData", AssignerRegularity.Never, 0, 0, AssignerFunctionLocation.TileFirmware)
                },
                {TileFirmwareUpdateControl = BuildDoUpdateControl("TileFirmwareUpdate"), BuildNetworkFunctionId("TileFirmwareUpdate", AssignerRegularity.Never, 0, 0, AssignerFunctionLocation.TileFirmware)},
                {
                    new VersionDataListAssignerControl(VersionedComponent.KvmCardFirmware, "KvmCardFirmwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("KvmCardFirmwareVersionData", AssignerRegularity.UpdateProgress, AssignerRegularityHelper.Min(AssignerRegularity.UpdateProgress), 0, AssignerFunctionLocation.TileFirmware)
                },
                {KvmCardFirmwareUpdateControl = BuildDoUpdateControl("KvmCardFirmwareUpdate"), BuildNetworkFunctionId("KvmCardFirmwareUpdate", AssignerRegularity.UpdateProgress, AssignerRegularityHelper.Min(AssignerRegularity.UpdateProgress), 0, AssignerFunctionLocation.TileFirmware)},
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card1Firmware, "External151Card1VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 0), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card1FirmwareUpdateControl = BuildDoUpdateControl("External151Card1FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 0), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card2Firmware, "External151Card2VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 1), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card2FirmwareUpdateControl = BuildDoUpdateControl("External151Card2FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 1), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card3Firmware, "External151Card3VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 2), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card3FirmwareUpdateControl = BuildDoUpdateControl("External151Card3FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 2), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card4Firmware, "External151Card4VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 3), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card4FirmwareUpdateControl = BuildDoUpdateControl("External151Card4FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 3), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card5Firmware, "External151Card5VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 4), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card5FirmwareUpdateControl = BuildDoUpdateControl("External151Card5FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 4), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.External151Card6Firmware, "External151Card6VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("External151CardVersionData", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 5), 0, ExternalBoxFunctionLocation)
                },
                {
                    External151Card6FirmwareUpdateControl = BuildDoUpdateControl("External151Card6FirmwareUpdate"),
                    BuildNetworkFunctionId("External151CardFirmwareUpdate", AssignerRegularity.ArrayOfSix, AssignerRegularityHelper.ToRegular(AssignerRegularity.ArrayOfSix, 5), 0, ExternalBoxFunctionLocation)
                },
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card1Firmware, "MainDspD124Card1VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 0, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card1FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card1FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card2Firmware, "MainDspD124Card2VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 1, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card2FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card2FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card3Firmware, "MainDspD124Card3VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 2, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card3FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card3FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card4Firmware, "MainDspD124Card4VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 3, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card4FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card4FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card5Firmware, "MainDspD124Card5VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 4, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card5FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card5FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.MainDspD124Card6Firmware, "MainDspD124Card6VersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("MainDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 5, ExternalBoxFunctionLocation)
                },
                {MainDspD124Card6FirmwareUpdateControl = BuildDoUpdateControl("MainDspD124Card6FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                {
                    new VersionDataListAssignerControl(VersionedComponent.SyncCardFirmware, "SyncCardFirmwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("SyncCardFirmwareVersionData", AssignerRegularity.Singular, 0, 0, AssignerFunctionLocation.TileFirmware)
                },
                {SyncCardFirmwareUpdateControl = BuildDoUpdateControl("SyncCardFirmwareUpdate"), BuildNetworkFunctionId("SyncCardFirmwareUpdate", AssignerRegularity.Singular, 0, 0, AssignerFunctionLocation.TileFirmware)},
                {
                    new VersionDataListAssignerControl(VersionedComponent.SyncCardCoreFirmware, "SyncCardCoreFirmwareVersionData", BroadcastVersionDataCache),
                    BuildNetworkFunctionId("SyncCardCoreFirmwareVersionData", AssignerRegularity.Singular, 0, 0, AssignerFunctionLocation.TileFirmware)
                },
            };

            // Registers each pair with the assigner by the control's id, on the view-model side.
            // The location comes from the function id itself, so the location argument and the id
            // cannot disagree.
            foreach (var keyValuePair in functionIdDictionary)
            {
                AssignerLib.Assigner.TheAssigner.AssignById(keyValuePair.Key.Id, AssignerControlLocation.ViewModel, keyValuePair.Value, keyValuePair.Value.Location);
            }

            // The backup DSP controls are built and registered only when redundant DSP is
            // supported. Otherwise the Backup update properties stay null, so update requests for
            // backup components need this option to be on.
            if (Options.Options.SupportsRedundantDsp)
            {
                // A fresh dictionary holds the backup set, so the loop below registers only these
                // entries and does not register the first batch again. The backup D124 entries
                // mirror the main ones: Singular regularity, Min(Singular), and card n-1 as the
                // fourth argument.
                functionIdDictionary = new Dictionary<AssignableControl, NetworkFunctionId>
                {
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspSoftware, "BackupDspSoftwareVersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspSoftwareVersionData")
                    },
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDsp120CardFirmware, "BackupDsp120CardVersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDsp120CardVersionData")
                    },
                    {BackupDsp120CardUpdateControl = BuildDoUpdateControl("BackupDsp120CardFirmwareUpdate"), BuildNetworkFunctionId("BackupDsp120CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card1Firmware, "BackupDspD124Card1VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 0, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card1FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card1FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card2Firmware, "BackupDspD124Card2VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 1, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card2FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card2FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card3Firmware, "BackupDspD124Card3VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 2, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card3FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card3FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card4Firmware, "BackupDspD124Card4VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 3, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card4FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card4FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card5Firmware, "BackupDspD124Card5VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 4, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card5FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card5FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")},
                    {
                        new VersionDataListAssignerControl(VersionedComponent.BackupDspD124Card6Firmware, "BackupDspD124Card6VersionData", BroadcastVersionDataCache),
                        BuildNetworkFunctionId("BackupDspD124CardVersionData", AssignerRegularity.Singular, AssignerRegularityHelper.Min(AssignerRegularity.Singular), 5, ExternalBoxFunctionLocation)
                    },
                    {BackupDspD124Card6FirmwareUpdateControl = BuildDoUpdateControl("BackupDspD124Card6FirmwareUpdate"), BuildNetworkFunctionId("D124CardFirmwareUpdate")}
                };

                // Same registration as the first loop, applied to the backup entries only.
                foreach (var keyValuePair in functionIdDictionary)
                {
                    AssignerLib.Assigner.TheAssigner.AssignById(keyValuePair.Key.Id, AssignerControlLocation.ViewModel, keyValuePair.Value, keyValuePair.Value.Location);
                }
            }
        }

        #endregion

        #region Overridden Implementation

        /// <summary>
        /// Resolves the specifier to a component, logs the request, then sends on that component's
        /// update control. Components with no case here are only logged: the main and backup DSP
        /// software and the sync card core firmware.
        /// </summary>
        public override void DoUpdate(VersionedComponentSpecifier specifier)
        {
            // Only the component part of the specifier chooses the case. UpdateTileFirmware later
            // reads the finer parts of the same specifier.
            var component = VersionDataTable.GetComponent<VersionedComponent>(specifier);
            // Logged before the switch, so requests for components that have no case still leave a
            // trace.
            traceSource.TraceInformation("User requested update of component {0}", component);

            switch (component)
            {
                // The console and meter bridge controls are bound to the same function name at
                // different locations. The console control is sent false and the meter bridge
                // control is sent true.
                case VersionedComponent.ControlSoftware:
                    ControlSoftwareUpdateControl.Send(new BoolValueEventArgs(false));
                    break;
                case VersionedComponent.MeterBridgeSoftware:
                    MeterBridgeSoftwareUpdateControl.Send(new BoolValueEventArgs(true));
                    break;
                // Firmware updates send an empty ValueEventArgs. The target is set by which
                // control is used and by the function that control is bound to.
                case VersionedComponent.MainDsp120CardFirmware:
                    MainDsp120CardUpdateControl.Send(new ValueEventArgs());
                    break;
                // This case relies on SupportsRedundantDsp having been on during configuration,
                // because only then is the backup 120 card control set.
                case VersionedComponent.BackupDsp120CardFirmware:
                    BackupDsp120CardUpdateControl.Send(new ValueEventArgs());
                    break;
                // Tile firmware needs the sub-index from the specifier, so it goes through a
                // helper instead of sending an empty payload.
                case VersionedComponent.TileFirmware:
                    UpdateTileFirmware(specifier);
                    break;
                // The KVM card is bound at the tile-firmware location but, unlike tile firmware,
                // is sent an empty payload.
                case VersionedComponent.KvmCardFirmware:
                    KvmCardFirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                // Each External151 case sends on its own control, whose function id carries that
                // card's ArrayOfSix slot.
                case VersionedComponent.External151Card1Firmware:
                    External151Card1FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.External151Card2Firmware:
                    External151Card2FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.External151Card3Firmware:
                    External151Card3FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.External151Card4Firmware:
                    External151Card4FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.External151Card5Firmware:
                    External151Card5FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.External151Card6Firmware:
                    External151Card6FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                // The main D124 controls share one function id and differ only by control name.
                case VersionedComponent.MainDspD124Card1Firmware:
                    MainDspD124Card1FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.MainDspD124Card2Firmware:
                    MainDspD124Card2FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.MainDspD124Card3Firmware:
                    MainDspD124Card3FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.MainDspD124Card4Firmware:
                    MainDspD124Card4FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.MainDspD124Card5Firmware:
                    MainDspD124Card5FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.MainDspD124Card6Firmware:
                    MainDspD124Card6FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                // The backup D124 cases rely on the redundant DSP branch having set these
                // controls.
                case VersionedComponent.BackupDspD124Card1Firmware:
                    BackupDspD124Card1FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.BackupDspD124Card2Firmware:
                    BackupDspD124Card2FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.BackupDspD124Card3Firmware:
                    BackupDspD124Card3FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.BackupDspD124Card4Firmware:
                    BackupDspD124Card4FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.BackupDspD124Card5Firmware:
                    BackupDspD124Card5FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                case VersionedComponent.BackupDspD124Card6Firmware:
                    BackupDspD124Card6FirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
                // Sync card firmware is the last updatable component. The sync card core has a
                // version entry but no case.
                case VersionedComponent.SyncCardFirmware:
                    SyncCardFirmwareUpdateControl.Send(new ValueEventArgs());
                    break;
            }
        }

        /// <summary>
        /// Sends the tile firmware update with the specifier's sub-index as its only data. The
        /// index and subComponent parts are read but not sent. For example, a specifier whose
        /// sub-index is 4 sends the list [4].
        /// </summary>
        private void UpdateTileFirmware(VersionedComponentSpecifier specifier)
        {
            int index, subComponent, subIndex;
            // GetSpecifiers splits the specifier into its three parts through out parameters.
            VersionDataTable.GetSpecifiers(specifier, out index, out subComponent, out subIndex);
            var data = new List<int>{subIndex};
            // This is the only update here that sends an int list; every other case sends either a
            // bool or an empty ValueEventArgs.
            TileFirmwareUpdateControl.Send(new IntListValueEventArgs(data));
        }

        #endregion Overridden Implementation
    }
}
