/*
 * Provides the import and export buttons for a meter bridge configuration. Loading in a scope
 * binds the two controls to named assigner controls. From the first attached view until the last
 * one detaches, the buttons are assigned to the MeterBridgeImport and MeterBridgeExport functions,
 * and then they are set back to the assigner's no-function. Exporting builds a configuration
 * through the delegate given at construction and passes it to the export control as a requested
 * value.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using static PRIRORA.AssignerLib.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    public class MeterBridgeImportExportViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Called on every export, so each export reflects the configuration as it is at that
        /// moment.
        /// </summary>
        private readonly Func<PRIRORA.NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration> _buildConfiguration;
        private LedSwitchAssignerControlViewModel _importConfigButton;
        private MeterBridgeConfigAssignerControlViewModel _exportConfigButton;

        public LedSwitchAssignerControlViewModel ImportConfigButton
        {
            get
            {
                return _importConfigButton;
            }

            private set
            {
                _importConfigButton = value;
            }
        }

        public MeterBridgeConfigAssignerControlViewModel ExportConfigButton
        {
            get
            {
                return _exportConfigButton;
            }

            private set
            {
                _exportConfigButton = value;
            }
        }

        public MeterBridgeImportExportViewModel(Func<PRIRORA.NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration> buildConfiguration)
        {
            // Both buttons are created and added as children here, before any view can attach and
            // read their control ids.
            AddChildren(ImportConfigButton = new LedSwitchAssignerControlViewModel(), ExportConfigButton = new MeterBridgeConfigAssignerControlViewModel());

            _buildConfiguration = buildConfiguration;
        }

        /// <summary>
        /// Builds a fresh configuration on each call and hands it to the export control; the
        /// control does not build it itself.
        /// </summary>
        public void ExportConfiguration()
        {
            PRIRORA.NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration persistence = _buildConfiguration();
            ExportConfigButton.RequestSetValue(persistence);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The strings are the names the scope builds the two buttons under.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> 
                {
                    {ImportConfigButton, "ImportConfigButton.PressButton"},
                    {ExportConfigButton, "ExportConfigButton.PressButton"}
                });
        }

        public override void FirstViewAttached()
        {
            // Base runs first, so the view model is attached before its buttons are assigned.
            base.FirstViewAttached();
            // Each button is assigned by its control id to a named function with boolean toggle
            // behaviour at the centre location.
            TheAssigner.AssignById(ImportConfigButton.ControlId, AssignerControlLocation.Center_NotCrosspoint, new FunctionId("MeterBridgeImport", AssignerRegularity.FixedSupported_FiveBits_Min00_Max00, 0, 0), AssignerFunctionLocation.Type_Boolean_WithToggle);
            TheAssigner.AssignById(ExportConfigButton.ControlId, AssignerControlLocation.Center_NotCrosspoint, new FunctionId("MeterBridgeExport", AssignerRegularity.FixedSupported_FiveBits_Min00_Max00, 0, 0), AssignerFunctionLocation.Type_Boolean_WithToggle);
        }

        public override void LastViewDetached()
        {
            // Assignments are cleared before the base teardown, the reverse of the attach order,
            // so the buttons stop triggering import or export once no view shows them.
            TheAssigner.AssignById(ImportConfigButton.ControlId, AssignerControlLocation.Center_NotCrosspoint, TheAssigner.NoFunction.Id, AssignerFunctionLocation.AssignerButton);
            TheAssigner.AssignById(ExportConfigButton.ControlId, AssignerControlLocation.Center_NotCrosspoint, TheAssigner.NoFunction.Id, AssignerFunctionLocation.AssignerButton);
            base.LastViewDetached();
        }
    }
}
