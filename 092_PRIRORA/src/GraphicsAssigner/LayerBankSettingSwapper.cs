using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace GraphicsAssigner {
    /// <summary>
    /// Class for handling assignment of layer bank settings function.
    /// </summary>
    internal class LayerBankSettingSwapper {
        /// <summary>
        /// Source for trace.
        /// </summary>
        private static readonly SeverityTraceSource _source = new SeverityTraceSource("LayerBankFunctionSwapper", SourceLevels.Information);
        /// <summary>
        /// The regular of the bay this instance was created for.
        /// </summary>
        private readonly int bayRegular;
        /// <summary>
        /// The control that decides what is assigned to the layer bank setting.
        /// </summary>
        private readonly ControlId layerBankSelectId;
        /// <summary>
        /// The current application network mode.
        /// </summary>
        private AppNetworkMode appMode;
        /// <summary>
        /// The index of the layer bank setting to assign.
        /// </summary>
        private int functionIndex;
        /// <summary>
        /// The regular for the main bay.
        /// </summary>
        private int mainBayRegular;
        /// <summary>
        /// The connection index taken from the application mode data.
        /// </summary>
        private int? networkOffset;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bayRegular">The regular of the bay.</param>
        public LayerBankSettingSwapper(int bayRegular) {
            // Both regulars start equal, so until RegisterAddin supplies another bay the function
            // is looked up on this instance's own bay.
            this.bayRegular = bayRegular;
            this.mainBayRegular = bayRegular;
            layerBankSelectId = new ControlId("SelectedLayerBankCtrl", AssignerRegularity.AllTiles, this.bayRegular, 0);
            // The handler is subscribed and never removed, so the settings viewer keeps this
            // instance alive and calls it on every mode change.
            AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ValueChanged += this.ModeChanged;

            // Running the handler once here applies the mode that is already set, rather than
            // waiting for the first change event.
            ModeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event handler for when connection index, or application mode changes.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The app mode value event arguments.</param>
        private void ModeChanged(object sender, EventArgs e) {
            AppNetworkModeValueEventArgs args = AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ModeDataValue;

            // With no mode data yet, the previous offset, mode and assignment are all left as they
            // were.
            if (args != null) {
                this.networkOffset = args.ConnectionIndex;
                this.appMode = args.Mode;
                // This logs the function index from the previous assignment, because Assign has
                // not yet recomputed it.
                _source.TraceEvent(TraceEventType.Information, 0, "Set AppMode to {0} for bay {1}. Server function index is {2}", args.Mode, this.bayRegular, this.functionIndex);
                this.Assign();
            }
        }

        /// <summary>
        /// Register a new bay to use the layer bank control.
        /// </summary>
        /// <param name="tileID">The tile ID.</param>
        public void RegisterAddin(int tileID) {
            int? bayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(tileID);
            if (!bayRegular.HasValue) {
                _source.TraceEvent(TraceEventType.Error, 0, "LayerBankFunctionSwapper: Cannot create for tile with ID 0x{0:x4} as cannot find bay regular!", tileID);
            } else {
                _source.TraceEvent(TraceEventType.Verbose, 0, $"UpdateTileId bay {this.bayRegular} is assigning {bayRegular.Value}");
                // Only the function's bay changes; the control stays keyed to the bay given to the
                // constructor.
                this.mainBayRegular = bayRegular.Value;
                this.Assign();
            }
        }

        /// <summary>
        /// Assign function based upon current state.
        /// </summary>
        private void Assign() {
            // A missing connection index falls back to 1, so local mode with no index uses
            // function regular 1.
            this.functionIndex = this.networkOffset ?? 1;

            if (this.appMode == AppNetworkMode.Local) {
                this.FindAspect(new FunctionId("LayerBankSetting", AssignerRegularity.AllTiles,  this.mainBayRegular, this.functionIndex));
            } else if (this.appMode == AppNetworkMode.Remote) {
                // Remote functions sit 1000 above local ones; connection index 2 gives regular
                // 1002, and no index gives 1001.
                this.functionIndex += 1000;
                this.FindAspect(new FunctionId("LayerBankSetting", AssignerRegularity.AllTiles, this.mainBayRegular, this.functionIndex));
            } else {
                // Any mode other than Local or Remote clears the control by assigning the empty
                // function.
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(this.layerBankSelectId, AssignerControlLocation.Normal, PRIRORA.AssignerLib.Assigner.TheAssigner.NoFunction.Id, AssignerFunctionLocation.Normal);
            }
        }

        /// <summary>
        /// Find the function based upon the function id.
        /// </summary>
        /// <param name="functionId">The function id to find.</param>
        private void FindAspect(FunctionId functionId) {
                            _source.TraceEvent(TraceEventType.Verbose,
                0, $"Assigning LayerBankSetting regular {functionId.Regular}, " +
                $"to {this.layerBankSelectId.Name} regular {this.bayRegular}");
            // The control is always the one built in the constructor; only the function regular
            // depends on bay and mode.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(this.layerBankSelectId, AssignerControlLocation.Normal, functionId, AssignerFunctionLocation.ContributionHeader);
        }
    }
}
