/*
 * Exposes the function generator's assigner controls as child view models: four signal sources,
 * three band pass switches, frequency and gain. It also gives a graph view model fixed axis ranges
 * and the current gain, tone frequency and band pass state. The constructor creates the controls
 * and subscribes to changes on gain, frequency and the band pass switch, re-raising each as a
 * parameterless event; listeners then read GainDb, ToneFreqHz or BandPassInState for the new
 * value. LoadInScope loads the scoped children and then registers each control under its name in
 * the assigner scope.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Effects.Tools;

namespace PRIRORA.Effects.ViewModels.Tools
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class FunctionGeneratorPlusViewModel : ContainerViewModel, IConfiguresFunctionGeneratorPlusGraphViewModel, ILoadsInAssignerScope
    {
        public FunctionGeneratorPlusViewModel() : base()
        {
            // The properties are assigned inside the array initialiser, in order, so Gain and Freq
            // already exist when the graph is built with this view model and when the handlers
            // below are attached.
            AddChildren(new ViewModel[] {
                this.Generate1KHzTone = new LedSwitchAssignerControlViewModel(),
                this.GenerateVariableTone = new LedSwitchAssignerControlViewModel(),
                this.GeneratePinkNoise = new LedSwitchAssignerControlViewModel(),
                this.GenerateWhiteNoise = new LedSwitchAssignerControlViewModel(),
                this.BandPassIn = new LedSwitchAssignerControlViewModel(),
                this.BandPass40Hz = new LedSwitchAssignerControlViewModel(),
                this.BandPass1KHz = new LedSwitchAssignerControlViewModel(),
                this.Freq = new SelectableRealAssignerControlData(),
                this.Gain = new SelectableRealAssignerControlData(),
                this.Graph = new FunctionGeneratorPlusGraphViewModel(this)
            });

            // Hook up to change events
            this.Gain.RealValueViewModel.Value.InputValueChanged += this.HandleGainChanged;
            // Only gain, frequency and the band pass switch are watched. Changes to the tone and
            // noise switches and to the 40 Hz and 1 kHz band pass switches raise no event from
            // this view model.
            this.Freq.RealValueViewModel.Value.InputValueChanged += this.HandleFreqChanged;
            this.BandPassIn.BoolLedStateChanged += this.HandleBandPassInChanged;
        }

        /// <summary>
        /// The number of points in the graph
        /// </summary>
        public int NumPlotValues
        {
            // Fixed at 400 points, independent of the frequency range below.
            get
            {
                // Note that this graph renders faster with fewer points
                return 400;
            }
        }

        /// <summary>
        /// The lower limit on the x-axis scale in Hz
        /// </summary>
        public double MinGraphDisplayFreqHz
        {
            // Together with MaxGraphDisplayFreqHz this fixes the x-axis at 10 Hz to 20 kHz; the
            // 400 plot points are spread across that range.
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// The upper limit on the x-axis scale in Hz
        /// </summary>
        public double MaxGraphDisplayFreqHz
        {
            get
            {
                return 20000;
            }
        }

        /// <summary>
        /// The lower limit on the y-axis scale in dB
        /// </summary>
        public double MinGraphDisplayGainDb
        {
            // Together with MaxGraphDisplayGainDb this gives a fixed 96 dB span on the y-axis,
            // from -96 up to 0 dB.
            get
            {
                return -96;
            }
        }

        /// <summary>
        /// The upper limit on the y-axis scale in dB
        /// </summary>
        public double MaxGraphDisplayGainDb
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// These events carry no arguments, so subscribers read the matching property to get the
        /// new value.
        /// </summary>
        public event Action GainChanged;
        public event Action ToneFreqChanged;
        public event Action BandPassInChanged;

        // Assigner icon
        public EffectsRackType EffectType {
            get {
                return EffectsRackType.FunctionGeneratorPlus;
            }
        }

		// Assigner outputs
		public LedSwitchAssignerControlViewModel Generate1KHzTone { get; private set; }
		public LedSwitchAssignerControlViewModel GenerateVariableTone { get; private set; }
		public LedSwitchAssignerControlViewModel GeneratePinkNoise { get; private set; }
		public LedSwitchAssignerControlViewModel GenerateWhiteNoise { get; private set; }
        public LedSwitchAssignerControlViewModel BandPassIn { get; private set; }
        public LedSwitchAssignerControlViewModel BandPass40Hz { get; private set; }
        public LedSwitchAssignerControlViewModel BandPass1KHz { get; private set; }
        public SelectableRealAssignerControlData Freq { get; private set; }
        public SelectableRealAssignerControlData Gain { get; private set; }

        // Graph control for viewing/manupulating Function Generator with band pass filter response
        public FunctionGeneratorPlusGraphViewModel Graph { get; private set; }

        // Gain control for graph
        public double GainDb
        {
            get
            {
                // Read live from the control each time, so it always returns the latest input
                // value; nothing is cached here.
                return this.Gain.RealValueViewModel.Value.InputValue;
            }
        }

        // Gain value changed
        private void HandleGainChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local before the null check means an unsubscribe between
            // the check and the call cannot make the invoke hit null.
            var dlg = this.GainChanged;
            if (dlg != null) {
                dlg();
            }
        }

        // Frequency control for graph
        // Only applicable when variable tone is enabled
        public double ToneFreqHz
        {
            get
            {
                return this.Freq.RealValueViewModel.Value.InputValue;
            }
        }

        // Frequency value changed
        private void HandleFreqChanged(object sender, EventArgs e)
        {
            var dlg = this.ToneFreqChanged;
            if (dlg != null) {
                dlg();
            }
        }

        // Pass filter control for graph
        public bool BandPassInState
        {
            get
            {
                // Current on/off state of the band pass switch, which listeners read when
                // BandPassInChanged fires.
                return this.BandPassIn.BoolLedState;
            }
        }

        private void HandleBandPassInChanged(object sender, EventArgs e)
        {
            var dlg = this.BandPassInChanged;
            if (dlg != null) {
                dlg();
            }
        }

        /// <summary>
        /// Graph is not in the name map below. Only the nine assigner controls are registered, each
        /// under a string key equal to its property name.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scoped children are loaded before the controls are built from the scope.
            this.LoadAllScopedChildren(assignerScope);

            // Scoped assigner controls
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                { this.Generate1KHzTone, "Generate1KHzTone" },
                { this.GenerateVariableTone, "GenerateVariableTone" },
                { this.GeneratePinkNoise, "GeneratePinkNoise" },
                { this.GenerateWhiteNoise, "GenerateWhiteNoise" },
                { this.BandPassIn, "BandPassIn" },
                { this.BandPass40Hz, "BandPass40Hz" },
                { this.BandPass1KHz, "BandPass1KHz" },
                { this.Freq, "Freq" },
                { this.Gain, "Gain" }
            });
        }
    }
}
