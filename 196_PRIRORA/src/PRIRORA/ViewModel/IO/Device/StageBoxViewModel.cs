/*
 * Abstract base for stage-box devices. It holds three naming-scheme collections (device, inputs
 * and outputs) and the host's clear-attention-LEDs control for this device. The constructor
 * creates all three collections before adding the standard device schemes. Subclasses then call
 * AddStandardInputsNamingSchemes and AddStandardOutputsNamingSchemes from their own constructors
 * once their IO view models exist, because those schemes are built from the IO lists. Stage boxes
 * report IsDaisyChainable as true.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework.Assigner;

#endregion

namespace PRIRORA.ViewModel.IO.Device
{
    public abstract class StageBoxViewModel : DeviceViewModelBase
    {
        #region Construction

        protected StageBoxViewModel(IHostsDevices devicesHost, StageBoxSettingsBase settings, string namesPrefix) : base(devicesHost, settings)
        {
            // The collections must be created before AddStandardDeviceNamingSchemes runs, because
            // it adds into DeviceNamingSchemes.
            DeviceNamingSchemes = new NamingSchemeCollection();
            InputsNamingSchemes = new NamingSchemeCollection();
            OutputsNamingSchemes = new NamingSchemeCollection();

            // This passes this while the subclass constructor body has not yet run, so the device
            // schemes see an object whose subclass properties are still unset.
            AddStandardDeviceNamingSchemes(namesPrefix);

            // An array with no entry at Index, such as a one-element array with Index 1, leaves
            // ClearAttentionLeds null.
            LedSwitchAssignerControlViewModel[] leds = devicesHost.AttentionLedsClearers;
            ClearAttentionLeds = leds.Length > Index ? leds[Index] : null;
        }

        #endregion

        #region Properties

        private LedSwitchAssignerControlViewModel clearAttentionLeds;
        public LedSwitchAssignerControlViewModel ClearAttentionLeds
        {
            get { return clearAttentionLeds; }
            private set
            {
                clearAttentionLeds = value;
            }
        }

        private NamingSchemeCollection deviceNamingSchemes;
        public NamingSchemeCollection DeviceNamingSchemes
        {
            get { return deviceNamingSchemes; }
            private set
            {
                deviceNamingSchemes = value;
            }
        }

        private NamingSchemeCollection inputsNamingSchemes;
        public NamingSchemeCollection InputsNamingSchemes
        {
            get { return inputsNamingSchemes; }
            private set
            {
                inputsNamingSchemes = value;
            }
        }

        private NamingSchemeCollection outputsNamingSchemes;
        public NamingSchemeCollection OutputsNamingSchemes
        {
            get { return outputsNamingSchemes; }
            private set
            {
                outputsNamingSchemes = value;
            }
        }

        public override bool IsDaisyChainable { get { return true; } }

        #endregion

        #region Methods

        private void AddStandardDeviceNamingSchemes(string namesPrefix)
        {
            foreach (NamingScheme namingScheme in StandardNamingSchemes.BuildAllForDevice(this, namesPrefix))
                DeviceNamingSchemes.Add(namingScheme);
        }

        /// <summary>
        /// Each scheme built from the range is appended, so calling this twice adds the schemes
        /// twice.
        /// </summary>
        protected void AddStandardInputsNamingSchemes(IEnumerable<IIo> inputs)
        {
            foreach (NamingScheme namingScheme in StandardNamingSchemes.BuildAllForInputRange(inputs))
                InputsNamingSchemes.Add(namingScheme);
        }

        protected void AddStandardOutputsNamingSchemes(IEnumerable<IIo> outputs)
        {
            foreach (NamingScheme namingScheme in StandardNamingSchemes.BuildAllForOutputRange(outputs))
                OutputsNamingSchemes.Add(namingScheme);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DeviceNamingSchemes = null;
                    InputsNamingSchemes = null;
                    OutputsNamingSchemes = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
