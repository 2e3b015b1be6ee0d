/*
 * Backs a service page with three meter-bridge buttons, a connection LED and a table of unique
 * console ID data, and can export that data as CSV to a removable drive. The constructor registers
 * the four assigner children. LoadInScope fills the ID table and builds their controls. The attach
 * and detach overrides bind the controls to named functions and then unbind them. The export
 * reuses the HardwareInformation items loaded for the table, adds the console ID from the injected
 * delegate, and adds the LAN adapter MAC address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class ServiceViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private readonly LedSwitchAssignerControlViewModel _mbCmdButton;
        private readonly LedSwitchAssignerControlViewModel _mbExplorerButton;
        private readonly LedSwitchAssignerControlViewModel _mbCtrlPanelButton;
        private readonly LedAssignerControlViewModel _meterBridgeConnectedAndSubscribed;
        private UniqueConsoleIdTable _uniqueConsoleIdTable;
        /// <summary>
        /// The delegate is called on each export rather than once, so the ID written is the one
        /// current at export time.
        /// </summary>
        private readonly Func<string> _getConsoleId;

        private static readonly SeverityTraceSource Trace = new GuiSeverityTraceSource(
            "ServiceViewModel", SourceLevels.Information);

        #endregion

        #region Constructors

        public ServiceViewModel(Func<string> getConsoleId)
        {
            _getConsoleId = getConsoleId;
            // The table starts out empty, so a view bound before LoadInScope sees no rows.
            UniqueConsoleIdTable = new UniqueConsoleIdTable();
            AddChildren(new UIFramework.ViewModel[] {
                _mbCmdButton = new LedSwitchAssignerControlViewModel(),
                _mbExplorerButton = new LedSwitchAssignerControlViewModel(),
                _mbCtrlPanelButton = new LedSwitchAssignerControlViewModel(),
                _meterBridgeConnectedAndSubscribed = new LedAssignerControlViewModel()
            });
        }

        #endregion

        #region Properties

        public LedSwitchAssignerControlViewModel MbCmdButton
        {
            get { return _mbCmdButton; }
        }
            
        public LedSwitchAssignerControlViewModel MbExplorerButton
        {
            get { return _mbExplorerButton; }
        }

        public LedSwitchAssignerControlViewModel MbCtrlPanelButton
        {
            get { return _mbCtrlPanelButton; }
        }

        public LedAssignerControlViewModel MeterBridgeConnectedAndSubscribed
        {
            get { return _meterBridgeConnectedAndSubscribed; }
        }

        public UniqueConsoleIdTable UniqueConsoleIdTable
        {
            get { return _uniqueConsoleIdTable; }
            private set { _uniqueConsoleIdTable = value; OnPropertyChanged("UniqueConsoleIdTable"); }
        }

        #endregion

        #region ILoadsInAssignerScope Implementation

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadUniqueConsoleIdTable();

            // The three buttons are built under "<name>.PressButton", and the LED is built as
            // "MeterBridgeConnected".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> { { MbCmdButton, "MbCmdButton.PressButton" },
				{ MbExplorerButton, "MbExplorerButton.PressButton" },
				{ MbCtrlPanelButton, "MbCtrlPanelButton.PressButton" },
                { MeterBridgeConnectedAndSubscribed, "MeterBridgeConnected" } });
        }

        #endregion

        #region Overrides

        public override void FirstViewAttached()
        {
            base.FirstViewAttached();
            // The three buttons go to Admin functions and the LED goes to a Test function. All
            // four are Public, with zero for both numeric arguments.
            TheAssigner.AssignById(MbCmdButton.ControlId, AssignerControlLocation.WithController,
                new FunctionId("MeterBridgeSpawnCmd", AssignerRegularity.Public, 0, 0), AssignerFunctionLocation.Admin);
            TheAssigner.AssignById(MbExplorerButton.ControlId, AssignerControlLocation.WithController,
                new FunctionId("MeterBridgeSpawnExplorer", AssignerRegularity.Public, 0, 0), AssignerFunctionLocation.Admin);
            TheAssigner.AssignById(MbCtrlPanelButton.ControlId, AssignerControlLocation.WithController,
                new FunctionId("MeterBridgeSpawnCtrlPanel", AssignerRegularity.Public, 0, 0), AssignerFunctionLocation.Admin);
            TheAssigner.AssignById(MeterBridgeConnectedAndSubscribed.ControlId, AssignerControlLocation.WithController,
                new FunctionId("MeterBridgeControllerIsSubscribed", AssignerRegularity.Public, 0, 0), AssignerFunctionLocation.Test);
        }

        public override void LastViewDetached()
        {
            // Unbinding uses the LocalOnly location for all four controls, not the Admin or Test
            // locations used on attach. It runs before base.LastViewDetached.
            TheAssigner.AssignById(MbCtrlPanelButton.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.LocalOnly);
            TheAssigner.AssignById(MbExplorerButton.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.LocalOnly);
            TheAssigner.AssignById(MbCmdButton.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.LocalOnly);
            TheAssigner.AssignById(MeterBridgeConnectedAndSubscribed.ControlId, AssignerControlLocation.WithController, TheAssigner.NoFunction.Id, AssignerFunctionLocation.LocalOnly);
            base.LastViewDetached();
        }

        #endregion

        #region Methods

        private void LoadUniqueConsoleIdTable()
        {
            var self = this;
            var table = new UniqueConsoleIdTable();
            // BuildData is called only here in this class. BuildUniqueConsoleIdCsv reads the items
            // without calling it, so an export writes whatever items were loaded most recently.
            HardwareInformation.BuildData();
            foreach (HardwareInformationItem hardwareInformationItem in HardwareInformation.HardwareInformationItems)
                table.SaveConfig(hardwareInformationItem);
            UpdateUI(() => self.UniqueConsoleIdTable = table, false);
        }

        /// <summary>
        /// Any failure, including the case with no removable drive, is only traced. The user gets
        /// no status message.
        /// </summary>
        public void ExportUniqueConsoleIdData()
        {
            Trace.TraceInformation("User requested export of unique console ID data.");
            try
            {
                // Only the first drive reported as Removable is used. If there are several, the
                // rest are ignored.
                DriveInfo driveInfo = DriveInfo.GetDrives().FirstOrDefault(drive => drive.DriveType == DriveType.Removable);
                if (driveInfo == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");
                    return;
                }

                // The output path is drive root, then ProductExportRootDirName, then
                // "UniqueConsoleIdData". CreateDirectory also makes any missing parent
                // directories.
                string path = Path.Combine(driveInfo.Name, SystemFilePaths.ProductExportRootDirName, "UniqueConsoleIdData");
                if (!Directory.Exists(path)) 
                    Directory.CreateDirectory(path);

                // The StreamWriter(string) constructor overwrites an existing PRIRORA_ID.csv.
                // WriteLine adds one more line break after the CSV, which already ends in "\n".
                using (StreamWriter streamWriter = new StreamWriter(Path.Combine(path, "PRIRORA_ID.csv")))
                    streamWriter.WriteLine(BuildUniqueConsoleIdCsv());
            }
            catch (Exception ex) 
            {
                // The catch takes every exception, so the export method never throws to its
                // caller.
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to export unique ID data with {0}", ex);
            }
        }

        private string BuildUniqueConsoleIdCsv()
        {
            // Each record ends with a trailing comma and "\n". An ID "ABC" gives the line "Console
            // ID,ABC,". Item lines come from GetCsv, and the MAC line comes last.
            string csv = "Console ID," + _getConsoleId() + ",\n";
            foreach (HardwareInformationItem hardwareInformationItem in HardwareInformation.HardwareInformationItems)
                csv += hardwareInformationItem.GetCsv();
            csv += GetLanAdapterMacAddressCsv();
            return csv;
        }

        private static string GetLanAdapterMacAddressCsv()
        {
            string macAddress = "Unknown";
            AdapterConfig adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Lan);
            // The value stays "Unknown" when there is no LAN adapter config or when the adapter is
            // not available for use. That gives the line "LAN Adapter MAC Address,Unknown,".
            if (adapterConfig != null && adapterConfig.AvailableForUse) 
                macAddress = adapterConfig.MacAddress;
            return "LAN Adapter MAC Address," + macAddress + ",\n";
        }

        #endregion
    }
}
