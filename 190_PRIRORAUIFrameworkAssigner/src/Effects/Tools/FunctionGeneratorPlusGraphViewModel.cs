using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Effects.Tools
{
    /// <summary>
    /// Provides a plot of the function generator gain
    /// </summary>
    public class FunctionGeneratorPlusGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Public

        /// <summary>
        /// The database used by the graph
        /// </summary>
        public IConfiguresFunctionGeneratorPlusGraphViewModel Configurer
        {
            get => _configurer;
            private set => _configurer = value;
        }

        /// <summary>
        /// UI control, whether the tone is enabled
        /// </summary>
        public LedSwitchAssignerControlViewModel InState
        {
            get => _inState;
            private set => _inState = value;
        }

        /// <summary>
        /// The type of function to use - sine or pink-noise
        /// </summary>
        public EnumAssignerControlViewModel<GeneratorFunction> FunctionType
        {
            get => _functionType;
            private set => _functionType = value;
        }

        /// <summary>
        /// Holds the graph plot
        /// </summary>
        public FuncGenPlusGraphCalc GraphCalc
        {
            get => _graphCalc;
            private set
            {
                _graphCalc = value;
                OnPropertyChanged(nameof(GraphCalc));
            }
        }

        /// <summary>
        /// Colour to fill under the graph
        /// </summary>
        public LedColourType GraphFillColour
        {
            get => _graphFillColour;

            set
            {
                if (_graphFillColour != value)
                {
                    _graphFillColour = value;
                    OnPropertyChanged(nameof(GraphFillColour));
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor injection on the graph plot settings
        /// </summary>
        /// <param name="configurer">The database</param>
        public FunctionGeneratorPlusGraphViewModel(IConfiguresFunctionGeneratorPlusGraphViewModel configurer)
        {
            Configurer = configurer;

            AddChildren(
                InState = new LedSwitchAssignerControlViewModel(),
                FunctionType = new EnumAssignerControlViewModel<GeneratorFunction>()
            );

            FunctionType.ValueChanged += (sender, args) => OnFunctionTypeChanged(sender, args);

            // Runs before GraphCalc exists, so it may only touch the fill colour; the map lookup
            // needs FunctionType already created above.
            UpdateGraphFillColour();

            // The plot range is fixed here from the configurer; later configurer changes to these
            // bounds are not picked up.
            GraphCalc = new FuncGenPlusGraphCalc(
                configurer.NumPlotValues,
                configurer.MinGraphDisplayFreqHz,
                configurer.MaxGraphDisplayFreqHz,
                configurer.MinGraphDisplayGainDb,
                configurer.MaxGraphDisplayGainDb);


            // Subscribed after GraphCalc is assigned so a gain or band-pass event can never reach
            // a null GraphCalc.
            configurer.GainChanged += () => OnGainChanged();
            configurer.BandPassInChanged += () => OnBandPassInChanged();

            // Seeds the plot with the current values, since the events above only fire on later
            // changes.
            GraphCalc.GainDb = Configurer.GainDb;
            GraphCalc.BandPassInState = Configurer.BandPassInState;
        }
        #endregion

        #region Private

        // Fill colour for each function type
        private static readonly Dictionary<GeneratorFunction, LedColourType> FunctionTypeColours = new Dictionary<GeneratorFunction, LedColourType>()
        {
            {GeneratorFunction.NonFunction, LedColourType.Cyan},
            {GeneratorFunction.Wobble, LedColourType.Green},
            {GeneratorFunction.SmoothPink, LedColourType.Grey},
            {GeneratorFunction.RealPink, LedColourType.Yellow}

        };

        private IConfiguresFunctionGeneratorPlusGraphViewModel _configurer;
        private LedSwitchAssignerControlViewModel _inState;
        private EnumAssignerControlViewModel<GeneratorFunction> _functionType;
        private EventAssignerControl _bandPassCentreFreqControl;
        private EventAssignerControl _bandPassBandwidthControl;
        private FuncGenPlusGraphCalc _graphCalc;
        private LedColourType _graphFillColour;

        // Helper function to Reset GraphFillColour
        private void UpdateGraphFillColour()
        {
            // Function types with no entry in the map fall back to Off rather than throwing.
            if (!FunctionTypeColours.TryGetValue(FunctionType.Value, out var colourType))
            {
                colourType = LedColourType.Off;
            }
            // The setter raises PropertyChanged only when the colour actually differs.
            GraphFillColour = colourType;
        }

        // Helper function to update graph plot
        private void OnGainChanged()
        {
            GraphCalc.GainDb = Configurer.GainDb;
        }

        // Helper function to update graph plot
        private void OnBandPassInChanged()
        {
            GraphCalc.BandPassInState = Configurer.BandPassInState;
        }

        // Helper function to update graph plot and GraphFillColour
        private void OnFunctionTypeChanged(object unusedSender, EventArgs unusedArgs)
        {
            GraphCalc.FunctionType = FunctionType.Value;
            UpdateGraphFillColour();
        }

        // Helper function to update graph plot
        private void OnBandPassCentreFreqChanged(object unusedSender, ValueEventArgs e)
        {
            // Other value argument types are ignored; only real values move the plot.
            if (e is RealValueEventArgs realValueArgs)
            {
                // The band-pass centre frequency comes only from this event control, not from a
                // configurer property.
                UpdateUI(() => GraphCalc.BandPassCentreFreqHz = realValueArgs.RealValue, false);
            }
        }

        // Helper function to update graph plot
        private void OnBandPassBandwidthChanged(object unusedSender, ValueEventArgs e)
        {
            if (e is RealValueEventArgs realValueArgs)
            {
                UpdateUI(() => GraphCalc.BandPassBandwidthOct = realValueArgs.RealValue, false);
            }
        }

        #endregion

        #region ILoadsInAssignerScope Members

        /// <summary>
        /// Load definitions are from Rack.cs, a wrapper at present
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Children load first so their scope is in place before the named controls are built.
            LoadAllScopedChildren(assignerScope);

            // Combined definitions of the ids and UDT value types of the UI controls in this scope
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {InState, nameof(InState)},
                {FunctionType,  nameof(FunctionType)}
            });

            // Both band-pass controls take their name from the scope prefix, so they must be
            // created here, not in the constructor, where no scope exists yet.
            _bandPassCentreFreqControl = new EventAssignerControl($"{assignerScope.NamePrefix}BandPassCentreFreq", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            _bandPassCentreFreqControl.DisplayChanged += OnBandPassCentreFreqChanged;

            // The bandwidth value from the UDT is connected to the band width slider
            _bandPassBandwidthControl = new EventAssignerControl($"{assignerScope.NamePrefix}BandPassBandwidth", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
            _bandPassBandwidthControl.DisplayChanged += OnBandPassBandwidthChanged;
        }
        #endregion
    }
}
