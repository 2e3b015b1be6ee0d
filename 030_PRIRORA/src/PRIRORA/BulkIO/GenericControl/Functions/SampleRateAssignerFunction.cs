/*
 * Shows a component's sample rate as a long-int display and warns on the status bar when it
 * differs from the console's current rate. The initial value comes from the component at
 * construction. Both the component's SampleRateChanged and the console's CurrentSampleRateChanged
 * rerun the mismatch check, and the component event also updates the display.
 */
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.DisplayUtils.DisplayNames;
using PRIRORA.IODevice;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using System;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public sealed class SampleRateAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly IHasSampleRate _sampleRateComponent;

        public SampleRateAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, IHasSampleRate sampleRateComponent)
            : this(new FunctionId(name, regularity, regular, index), sampleRateComponent)
        {
        }

        /// <summary>
        /// Subscribes to two events with no matching unsubscribe here, so the handlers live as long
        /// as both sources keep them.
        /// </summary>
        public SampleRateAssignerFunction(FunctionId functionId, IHasSampleRate sampleRateComponent)
            : base(functionId, DisplayAs.LongIntForm, new EnumValueEventArgs<SampleRate>(sampleRateComponent.SampleRate))
        {
            _sampleRateComponent = sampleRateComponent;
            _sampleRateComponent.SampleRateChanged += OnSampleRateChanged;
            SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate.ValueChanged += OnCurrentSampleRateChanged;
            // Checked once at construction, so a mismatch already present is reported without
            // waiting for an event.
            CheckAllUnitsForSampleRate();
        }

        private void CheckAllUnitsForSampleRate()
        {
            if (_sampleRateComponent is HardwareObject hwo)
            {
                // Hardware objects are skipped when not fitted, or when the process is neither on
                // a console nor pretending to be. Other components are always checked.
                if (!hwo.IsFitted || (!ProcessUtil.IsOnAConsole && !ProcessUtil.PretendOnAConsole)) return;
            }
            var deviceSampleRate = _sampleRateComponent.SampleRate;
            // An Unknown rate gives no warning, since there is nothing to compare.
            if (deviceSampleRate == SampleRate.Unknown) return;

            var currentConsoleSampleRate = SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate.GetValue();
            if (deviceSampleRate == currentConsoleSampleRate) return;

            StatusBar.SendMessage(new WarningMsgEventArgs(
                $"{_sampleRateComponent.UserFriendlyName} sample rate ({SampleRateDisplayNames.ToDisplayName(deviceSampleRate)}) does not match the console ({SampleRateDisplayNames.ToDisplayName(currentConsoleSampleRate)})"
                ));
        }

        private void OnSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            // The display takes the rate from the event args, while the check re-reads the
            // component's SampleRate.
            SendToDisplays(new EnumValueEventArgs<SampleRate>(e.SampleRate));
            CheckAllUnitsForSampleRate();
        }

        private void OnCurrentSampleRateChanged(object sender, System.EventArgs e)
        {
            CheckAllUnitsForSampleRate();
        }
    }
}
