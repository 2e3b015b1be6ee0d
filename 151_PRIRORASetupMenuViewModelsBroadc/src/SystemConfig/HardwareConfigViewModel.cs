/*
 * Shows the console hardware configuration as a table and offers two actions: rebuild the
 * configuration file and export it. LoadInScope fills the table from ConsoleHardwareConfigStore
 * and binds the rebuild control to the "GenerateHardwareConfigFile" function. Rebuild works
 * through that control, while export calls the store directly. Both actions report back through
 * the status bar.
 */
using System.Diagnostics;
using System.Diagnostics.Contracts;
using SetupMenu.ViewModels.Broadcast;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.AssignerLib;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
    public class HardwareConfigViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private HardwareConfigTable _hardwareConfigTable;
        /// <summary>
        /// Readonly, so only the constructor can set it. In design mode it stays null.
        /// </summary>
        private readonly RebuildHardwareConfigControl _rebuildHardwareConfigControl;

        private static readonly SeverityTraceSource Trace = new GuiSeverityTraceSource(
            "HardwareConfigViewModel", SourceLevels.Information);

        #endregion

        #region Constructors

        public HardwareConfigViewModel()
        {
            // At design time the constructor returns early, so both the table and the rebuild
            // control are left null.
            if (ProcessUtil.IsInDesignMode)
                return;

            HardwareConfigTable = new HardwareConfigTable();
            _rebuildHardwareConfigControl = new RebuildHardwareConfigControl();
        }

        #endregion

        #region Properties

        public HardwareConfigTable HardwareConfigTable
        {
            get { return _hardwareConfigTable; }
            private set { _hardwareConfigTable = value; OnPropertyChanged(nameof(HardwareConfigTable)); }
        }

        #endregion

        #region ILoadsInAssignerScope Implementation

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadHardwareConfigTable();

            // The regularity arguments repeat the ones RebuildHardwareConfigControl passes to its
            // base constructor.
            TheAssigner.AssignByName(_rebuildHardwareConfigControl, "GenerateHardwareConfigFile", AssignerRegularity.Confidential, 
                AssignerRegularityHelper.Min(AssignerRegularity.Confidential), 0, AssignerFunctionLocation.Calibrate);
        }

        #endregion
        
        /// <summary>
        /// The status message is posted on every call, even when PressAndRelease sends nothing
        /// because its input is not valid.
        /// </summary>
        public void RebuildHardwareConfiguration()
        {
            Trace.TraceInformation("User requested rebuild of hardware configuration file.");
            _rebuildHardwareConfigControl.PressAndRelease();
            StatusBar.SendMessage(new StatusMsgEventArgs("Hardware configuration will be rebuilt after a power cycle", MsgAssignerArgs.StatusMessageDuration.Normal));
        }

        /// <summary>
        /// The bool returned by ExportHardwareConfigFiles picks the message: true gives a status
        /// message, false gives an error message.
        /// </summary>
        public void ExportHardwareConfiguration()
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "User requested export of hardware configuration file.");
            if (ConsoleHardwareConfigStore.ExportHardwareConfigFiles())
                StatusBar.SendMessage(new StatusMsgEventArgs("Exported hardware configuration", MsgAssignerArgs.StatusMessageDuration.Normal));
            else 
                StatusBar.SendMessage(new ErrorMsgEventArgs("Failed to export hardware configuration", MsgAssignerArgs.StatusMessageDuration.Normal));
        }

        /// <summary>
        /// A new table is built off to the side, with all tiles first and then all screens, and is
        /// then swapped in through UpdateUI. Because the property setter raises PropertyChanged,
        /// bound views get one replacement instead of row-by-row changes, and rows from an earlier
        /// load are dropped.
        /// </summary>
        private void LoadHardwareConfigTable()
        {
            var self = this;
            var table = new HardwareConfigTable();
            foreach (TileConfig tileConfig in ConsoleHardwareConfigStore.GetTileConfigs())
                table.SaveConfig(tileConfig);
            foreach (ScreenConfig screenConfig in ConsoleHardwareConfigStore.GetScreenConfigs())
                table.SaveConfig(screenConfig);
            UpdateUI(() => self.HardwareConfigTable = table, false);
        }
    }
}
