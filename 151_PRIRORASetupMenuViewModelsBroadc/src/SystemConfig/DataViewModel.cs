/*
 * Exposes three data actions (console backup, meter bridge backup, document export) as assigner
 * controls and tracks whether a meter bridge screen exists. LoadInScope must run before
 * BackupConsoleData, BackupMbData or ExportDocs, because it creates the control fields those
 * methods send a press through. MeterBridgeScreenDetected is fed by a static ScreensDetected event
 * subscribed in the constructor.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class DataViewModel : ViewModel, ILoadsInAssignerScope
    {
        private EventAssignerControl backupConsoleDataControl;
        private EventAssignerControl backupMbDataControl;
        private EventAssignerControl exportDocsControl;

        private bool meterBridgeScreenDetected;

        public DataViewModel()
        {
            MeterBridgeConfigurationViewModel.ScreensDetected += OnScreensDetected;
        }

        public bool MeterBridgeScreenDetected
        {
            get { return meterBridgeScreenDetected; }
            private set
            {
                // Raising the change notification only on an actual flip keeps repeated detection
                // results with the same outcome from re-notifying bindings.
                if (value != meterBridgeScreenDetected)
                {
                    meterBridgeScreenDetected = value;
                    OnPropertyChanged("MeterBridgeScreenDetected");
                }
            }
        }

        public void LoadInScope(AssignerScope scope)
        {
            // Control names use the extended sub-scope prefix, but regularity, regular flag and
            // index are still taken from the parent scope.
            var subScope = scope.Extend("DataVm");

            backupConsoleDataControl = new EventAssignerControl(subScope.NamePrefix + ".BackupConsoleData",
                scope.Regularity, scope.Regular, scope.Index);
            Assigner.TheAssigner.AssignById(backupConsoleDataControl.Id, AssignerControlLocation.DriverModelParam,
                new FunctionId("BackupLogs", AssignerRegularity.None), AssignerFunctionLocation.Press);

            backupMbDataControl = new EventAssignerControl(subScope.NamePrefix + ".BackupMbData",
                scope.Regularity, scope.Regular, scope.Index);
            // Both backup controls point at the same BackupLogs function id; only the function
            // location (Press versus BackupMbData) differs between them.
            Assigner.TheAssigner.AssignById(backupMbDataControl.Id, AssignerControlLocation.DriverModelParam,
                new FunctionId("BackupLogs", AssignerRegularity.None), AssignerFunctionLocation.BackupMbData);

            exportDocsControl = new EventAssignerControl(subScope.NamePrefix + ".ExportDocs",
                scope.Regularity, scope.Regular, scope.Index);
            Assigner.TheAssigner.AssignById(exportDocsControl.Id, AssignerControlLocation.DriverModelParam,
                new FunctionId("ExportDocs", AssignerRegularity.None), AssignerFunctionLocation.Press);
        }

        public void BackupConsoleData()
        {
            // Throws if LoadInScope has not run yet, since the control field is still null.
            backupConsoleDataControl.Send(SwitchValueEventArgs.Press);
        }

        public void BackupMbData()
        {
            backupMbDataControl.Send(SwitchValueEventArgs.Press);
        }

        public void ExportDocs()
        {
            exportDocsControl.Send(SwitchValueEventArgs.Press);
        }

        private void OnScreensDetected(object sender, EventArgs e)
        {
            // Event arguments of any other type are ignored, leaving the flag unchanged.
            if (e is MbConfigValueEventArgs configValue)
            {
                // True when the configuration lists at least one bay, false for an empty bay list.
                MeterBridgeScreenDetected = configValue.MeterConfig.Bays.Any();
            }
        }
    }
}
