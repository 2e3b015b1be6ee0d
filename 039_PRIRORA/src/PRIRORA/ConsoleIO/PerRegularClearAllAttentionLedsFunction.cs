/*
 * Assigner function that, when its switch is pressed or radiated, asks the shared
 * GlobalClearAllAttentionLedsFunction instance to clear all attention LEDs. It takes its default
 * value and legends from that global function. It mirrors the input and output enabled flags of an
 * AttentionParameterController into its own input and output validity through change events.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.AudioEngineLib;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using Options;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using ConsoleIO;

namespace PRIRORA.ConsoleIO
{
    public sealed class PerRegularClearAllAttentionLedsFunction : DisableableAssignerFunction
    {
        #region Fields

        /// <summary>
        /// Source of the enabled flags that both change handlers read. The constructor subscribes
        /// to its events.
        /// </summary>
        private readonly AttentionParameterController attentionParameterController_;
        #endregion

        #region Initialization

        public PerRegularClearAllAttentionLedsFunction(FunctionId functionId, AttentionParameterController attentionParameterController)
            : base(functionId, DisplayAs.HandledInternally, GlobalClearAllAttentionLedsFunction.DefaultValue, InputValidity.Enabled, OutputValidity.Enabled, DisplayUnits.No, LedColourType.Default)
        {
            attentionParameterController_ = attentionParameterController;

            // Validity starts false. Input and output validity only follow the controller once it
            // raises one of the change events subscribed below.
            SetValidity(false);
            attentionParameterController.InputEnabledChanged += AttentionParameterControllerInputEnabledChanged;
            attentionParameterController.OutputEnabledChanged += AttentionParameterControllerOutputEnabledChanged;

            AddLegends(GlobalClearAllAttentionLedsFunction.Legends);
        }

        #endregion

        #region Event Handling

        private void AttentionParameterControllerInputEnabledChanged(object sender, EventArgs e)
        {
            if (attentionParameterController_ != null)
            {
                // Reads the controller's current flag rather than anything in the event args, so
                // the result does not depend on which sender raised the event.
                SetInputValidity(attentionParameterController_.InputEnabled ? InputValidity.Enabled : InputValidity.Disabled, true);
            }
        }

        private void AttentionParameterControllerOutputEnabledChanged(object sender, EventArgs e)
        {
            if (attentionParameterController_ != null)
            {
                // Unlike the input side, a disabled output becomes OutputValidity.Unavailable
                // rather than a Disabled state.
                SetOutputValidity(attentionParameterController_.OutputEnabled ? OutputValidity.Enabled : OutputValidity.Unavailable, true);
            }
        }

        protected override void Input(ValueEventArgs e)
        {
            // Values that are not switch events are ignored.
            var eventArgs = e as SwitchValueEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var switchValue = eventArgs.SwitchValue;
            // Only a press or a radiated press clears the LEDs; any other SwitchEventType value
            // does nothing.
            if (switchValue == SwitchEventType.SwitchPressed || switchValue == SwitchEventType.SwitchRadiated)
            {
                GlobalClearAllAttentionLedsFunction.Instance.ClearAllAttentionLeds();
            }
        }

        #endregion
    }
}
