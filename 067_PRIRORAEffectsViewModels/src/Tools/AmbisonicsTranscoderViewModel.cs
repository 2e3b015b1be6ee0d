/*
 * Builds the view model for an ambisonics transcoder effect: a fixed set of assigner controls,
 * plus optional label, meter and mic-view children chosen by constructor flags. The constructor
 * creates and registers the children, hooks their change events and seeds the derived state.
 * LoadInScope later binds each control to an assigner scope by name. Derived properties then
 * follow the controls: zoom weights from the front/rear zoom value, a format flag from the input
 * format, routing-key labels from the meters' bars, and ShowMicView from an event control's LED
 * state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.ViewModels.Tools
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class AmbisonicsTranscoderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The three flags are stored because LoadInScope repeats the same choices when binding, so
        /// the set of children and the set of bound controls must stay in step.
        /// </summary>
        public AmbisonicsTranscoderViewModel(bool makeLabelVms, bool makeMeterVms, bool hasSelectableMicView)
        {
            this.makeLabelVms = makeLabelVms;
            this.makeMeterVms = makeMeterVms;
            this.hasSelectableMicView = hasSelectableMicView;

            AddChildren(new ViewModel[]
            {
                inputFormat = new GenericEnumValueNameAssignerControlViewModel(),
                micInvert = new LedSwitchAssignerControlViewModel(),
                micEndfire = new LedSwitchAssignerControlViewModel(),
                micRotation = new SelectableRealAssignerControlData(),
                micRotationAroundForwardAxis = new RealAssignerControlViewModel(),
                micRotationAroundLeftAxis = new RealAssignerControlViewModel(),
                frontRearZoom = new SelectableRealAssignerControlData(),
                frontTilt = new SelectableRealAssignerControlData(),
                rearTilt = new SelectableRealAssignerControlData(),
                tiltLink = new LedSwitchAssignerControlViewModel(),
                hfBalance = new SelectableRealAssignerControlData(),
                inPhase = new LedSwitchAssignerControlViewModel(),
                enableCentre = new LedSwitchAssignerControlViewModel(),
                frontWidth = new GenericEnumValueNameAssignerControlViewModel(),
                rearWidth = new GenericEnumValueNameAssignerControlViewModel(),
            });

            // Subscribed before UpdateZoomWeights runs below, so the weights follow every later
            // change to the zoom value or its range.
            frontRearZoom.RealValueViewModel.Value.PropertyChanged += OnFrontRearZoomValuePropertyChanged;

            if (makeLabelVms)
            {
                AddChildren(new ViewModel[]
                {
                    micRotationLabel = new LabelDisplayViewModel(),
                    frontRearZoomLabel = new LabelDisplayViewModel(),
                    frontTiltLabel = new LabelDisplayViewModel(),
                    rearTiltLabel = new LabelDisplayViewModel(),
                    hfBalanceLabel = new LabelDisplayViewModel()
                });
            }

            if (makeMeterVms)
            {
                AddChildren(new ViewModel[]
                {
                    inputMeter = new MeterViewModel()
                    {
                        MaxDisplayBars = 8,
                        MaxSecondaryDisplayBars = 8
                    },
                    outputMeter = new MeterViewModel()
                    {
                        MaxDisplayBars = 8,
                        MaxSecondaryDisplayBars = 8
                    }
                });

                // These handlers exist only when the meters exist; without meters the routing
                // labels are built once, below, as all empty strings.
                InputMeter.PropertyChanged += OnInputMeterPropertyChanged;
                OutputMeter.PropertyChanged += OnOutputMeterPropertyChanged;
            }

            if (hasSelectableMicView)
            {
                AddChildren(new ViewModel[]
                {
                    micViewSelect = new LedSwitchAssignerControlViewModel()
                });
            }

            // Seeds the derived state from the freshly created controls, since the change handlers
            // fire only on later changes.
            UpdateZoomWeights();
            UpdateRoutingKeyLabels();
            // The handler is attached before the flag is computed, so a ValueName change after
            // this point is not missed.
            InputFormat.PropertyChanged += OnInputFormatPropertyChanged;
            UpdateInputFormatIsSennAmbeo();
        }

        /// <summary>
        /// Defaults to meters only, with no label children and no selectable mic view.
        /// </summary>
        public AmbisonicsTranscoderViewModel() : this(false, true, false)
        { }

        public EffectsRackType EffectType => EffectsRackType.AmbisonicsTranscoder;

        public LedColourType DefaultColour => LedColourType.Violet;
        
        /// <summary>
        /// Description text of the AFormatSennAmbeo enum value, compared against the input format's
        /// displayed ValueName to set InputFormatIsSennAmbeo.
        /// </summary>
        public string SennAmbeoEnumString => (AmbisonicsTranscoderInputFormat.AFormatSennAmbeo).ToDescription();

        private readonly bool makeLabelVms, makeMeterVms, hasSelectableMicView;

        /// <summary>
        /// Created in LoadInScope only when hasSelectableMicView is set; its DisplayChanged event
        /// drives ShowMicView.
        /// </summary>
        private EventAssignerControl showMicViewControl;

        public GenericEnumValueNameAssignerControlViewModel InputFormat => inputFormat;
        public LedSwitchAssignerControlViewModel MicInvert => micInvert;
        public LedSwitchAssignerControlViewModel MicEndfire => micEndfire;
        public SelectableRealAssignerControlData MicRotation => micRotation;
        public RealAssignerControlViewModel MicRotationAroundForwardAxis => micRotationAroundForwardAxis;
        public RealAssignerControlViewModel MicRotationAroundLeftAxis => micRotationAroundLeftAxis;
        public SelectableRealAssignerControlData FrontRearZoom => frontRearZoom;
        public SelectableRealAssignerControlData FrontTilt => frontTilt;
        public SelectableRealAssignerControlData RearTilt => rearTilt;
        public LedSwitchAssignerControlViewModel TiltLink => tiltLink;
        public SelectableRealAssignerControlData HfBalance => hfBalance;
        /// <summary>
        /// The five label properties, the two meter properties and MicViewSelect return null when
        /// their constructor flag was false.
        /// </summary>
        public LabelDisplayViewModel MicRotationLabel => micRotationLabel;
        public LabelDisplayViewModel FrontRearZoomLabel => frontRearZoomLabel;
        public LabelDisplayViewModel FrontTiltLabel => frontTiltLabel;
        public LabelDisplayViewModel RearTiltLabel => rearTiltLabel;
        public LabelDisplayViewModel HfBalanceLabel => hfBalanceLabel;
        public LedSwitchAssignerControlViewModel InPhase => inPhase;
        public LedSwitchAssignerControlViewModel EnableCentre => enableCentre;
        public GenericEnumValueNameAssignerControlViewModel FrontWidth => frontWidth;
        public GenericEnumValueNameAssignerControlViewModel RearWidth => rearWidth;
        public MeterViewModel InputMeter => inputMeter;
        public MeterViewModel OutputMeter => outputMeter;
        public LedSwitchAssignerControlViewModel MicViewSelect => micViewSelect;

        /// <summary>
        /// True while the input format's ValueName equals SennAmbeoEnumString; it raises
        /// PropertyChanged only when the value actually flips.
        /// </summary>
        public bool InputFormatIsSennAmbeo
        {
            get { return inputFormatIsSennAmbeo; }
            set
            {
                if (inputFormatIsSennAmbeo != value)
                {
                    inputFormatIsSennAmbeo = value;
                    OnPropertyChanged(nameof(InputFormatIsSennAmbeo));
                }
            }
        }

        public bool ShowMicView
        {
            get { return showMicView; }
            set
            {
                if(showMicView != value)
                {
                    showMicView = value;
                    OnPropertyChanged(nameof(ShowMicView));
                }
            }
        }

        /// <summary>
        /// Two lists, index 0 for input and index 1 for output, each holding NumRoutingKeyLabelLegs
        /// entries. Unlike the other setters, this one raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public List<string>[] RoutingKeyLabels
        {
            get { return routingKeyLabels; }
            set
            {
                routingKeyLabels = value;
                OnPropertyChanged(nameof(RoutingKeyLabels));
            }
        }

        /// <summary>
        /// Lies between 0.1 and 1.0 while the zoom input stays within its range, and adds up to 1.1
        /// with RearZoomWeight. Both weights stay at their default of 0 until a valid range has
        /// been seen.
        /// </summary>
        public double FrontZoomWeight
        {
            get { return frontZoomWeight; }
            set 
            {
                if(!frontZoomWeight.Equals(value))
                {
                    frontZoomWeight = value;
                    OnPropertyChanged(nameof(FrontZoomWeight));
                }
            }
        }

        public double RearZoomWeight
        {
            get { return rearZoomWeight; }
            set
            {
                if (!rearZoomWeight.Equals(value))
                {
                    rearZoomWeight = value;
                    OnPropertyChanged(nameof(RearZoomWeight));
                }
            }
        }

        private void OnInputFormatPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes on the input format control are ignored; only a new ValueName
            // can change the format flag.
            if (e.PropertyName == "ValueName")
                UpdateInputFormatIsSennAmbeo();
        }

        private void UpdateInputFormatIsSennAmbeo()
        {
            var inputFormatValue = ((EnumValueNameAssignerControlViewModel)InputFormat).ValueName;
            InputFormatIsSennAmbeo = inputFormatValue == SennAmbeoEnumString;
        }

        void OnFrontRearZoomValuePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the range also moves the value's relative position, so changes to
            // Minimum and Maximum are handled the same way as a new input.
            if (e.PropertyName == "InputValue" || 
                e.PropertyName == "Minimum" || 
                e.PropertyName == "Maximum")
                UpdateZoomWeights();
        }

        /// <summary>
        /// Maps the zoom input to its position t in the range, from 0 to 1, then sets front = 0.1 +
        /// 0.9t and rear = 0.1 + 0.9(1 − t). For example, with range −10 to 10 and input 5: t =
        /// 0.75, front = 0.775, rear = 0.325.
        /// </summary>
        private void UpdateZoomWeights()
        {
            var min = FrontRearZoom.RealValueViewModel.Value.Minimum;
            var max = FrontRearZoom.RealValueViewModel.Value.Maximum;

            // An empty or inverted range (max <= min) would divide by zero or by a negative
            // number, so in that case the weights are left as they were.
            if (max > min)
            {
                var maximumInWindowRange = (FrontRearZoom.RealValueViewModel.Value.InputValue - min) / (max - min);
                FrontZoomWeight = 0.1 + 0.9 * maximumInWindowRange;
                RearZoomWeight = 0.1 + 0.9 * (1.0 - maximumInWindowRange);
            }
        }

        void OnInputMeterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SingleMeterBars")
                UpdateRoutingKeyLabels();
        }

        void OnOutputMeterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SingleMeterBars")
                UpdateRoutingKeyLabels();
        }

        private void UpdateRoutingKeyLabels()
        {
            // The null-conditional reads make this safe to call when no meters were created, or
            // when a meter has no bar list yet.
            List<MeterFormatConverter.SingleMeterBarInfo> inputBars = InputMeter?.SingleMeterBars;
            List<MeterFormatConverter.SingleMeterBarInfo> outputBars = OutputMeter?.SingleMeterBars;
            var labels = new List<string>[2]
            {
                new List<string>(),
                new List<string>()
            };
            // Exactly four entries are always produced per side: missing bars are padded with
            // empty strings, and any bars beyond the fourth are dropped.
            for (int i = 0; i < NumRoutingKeyLabelLegs; i++)
            {
                labels[0].Add(inputBars != null && i < inputBars.Count ? inputBars[i].Label : string.Empty);
            }
            for (int i = 0; i < NumRoutingKeyLabelLegs; i++)
            {
                labels[1].Add(outputBars != null && i < outputBars.Count ? outputBars[i].Label : string.Empty);
            }
            // A new array is assigned each time, so the property change is raised even when every
            // label is the same as before.
            RoutingKeyLabels = labels;
        }

        private void OnShowMicViewDisplayChanged(object sender, ValueEventArgs e)
        {
            // Events that do not carry an LED state are ignored and leave ShowMicView unchanged.
            LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;
            if (ledValueEventArgs == null)
                return;

            // Only a steadily lit LED shows the mic view; every other status, including a flashing
            // LED, hides it.
            ShowMicView = ledValueEventArgs.LedStatus == LedStatus.StaticIlluminate;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Scoped children are loaded before the controls are bound by name below.
            LoadAllScopedChildren(assignerScope);

            // Each control is bound under the name of its public property, so renaming a property
            // changes the control name it binds to.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                { InputFormat, nameof(InputFormat)},
                { MicInvert, nameof(MicInvert)},
                { MicEndfire, nameof(MicEndfire)},
                { MicRotation, nameof(MicRotation)},
                { MicRotationAroundForwardAxis, nameof(MicRotationAroundForwardAxis)},
                { MicRotationAroundLeftAxis, nameof(MicRotationAroundLeftAxis)},
                { FrontRearZoom, nameof(FrontRearZoom)},
                { FrontTilt, nameof(FrontTilt)},
                { RearTilt, nameof(RearTilt)},
                { TiltLink, nameof(TiltLink)},
                { HfBalance, nameof(HfBalance)},
                { InPhase, nameof(InPhase) },
                { EnableCentre, nameof(EnableCentre) },
                { FrontWidth, nameof(FrontWidth) },
                { RearWidth, nameof(RearWidth) }
            });

            if (makeLabelVms)
            {
                // Label children bind under their parent control's name plus ".Label", so each
                // label pairs with the control of the same base name.
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { MicRotationLabel, nameof(MicRotation) + ".Label"},
                    { FrontRearZoomLabel, nameof(FrontRearZoom) + ".Label"},
                    { FrontTiltLabel, nameof(FrontTilt) + ".Label"},
                    { RearTiltLabel, nameof(RearTilt) + ".Label"},
                    { HfBalanceLabel, nameof(HfBalance) + ".Label"}
                });
            }

            if(makeMeterVms)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { InputMeter, nameof(InputMeter) },
                    { OutputMeter, nameof(OutputMeter) }
                });
            }

            if (hasSelectableMicView)
            {
                // The name is built from the scope's NamePrefix plus "ShowMicView". This event
                // control is not a child view model; it is created here and feeds ShowMicView
                // through its DisplayChanged event.
                showMicViewControl = new EventAssignerControl(assignerScope.NamePrefix + nameof(ShowMicView), assignerScope.Regularity, assignerScope.Regular);
                showMicViewControl.DisplayChanged += OnShowMicViewDisplayChanged;
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { MicViewSelect, nameof(MicViewSelect) }
                });
            }
        }
        
        private bool inputFormatIsSennAmbeo;
        private bool showMicView;
        
        /// <summary>
        /// NumRoutingKeyLabelLegs sets how many label entries each RoutingKeyLabels list holds.
        /// </summary>
        private const int NumRoutingKeyLabelLegs = 4, NumRoutingKeyLabelColumns = 2;
        private List<string>[] routingKeyLabels;
        private double frontZoomWeight, rearZoomWeight;

        /// <summary>
        /// These readonly control fields are assigned inline in the constructor's AddChildren
        /// calls. The label, meter and mic-view fields stay null unless their flag was set.
        /// </summary>
        private readonly GenericEnumValueNameAssignerControlViewModel inputFormat;
        private readonly LedSwitchAssignerControlViewModel micInvert, micEndfire;
        private readonly SelectableRealAssignerControlData micRotation;
        private readonly RealAssignerControlViewModel micRotationAroundForwardAxis, micRotationAroundLeftAxis;
        private readonly SelectableRealAssignerControlData frontRearZoom, frontTilt, 
            rearTilt;
        private readonly LedSwitchAssignerControlViewModel tiltLink;
        private readonly SelectableRealAssignerControlData hfBalance;
        private readonly LabelDisplayViewModel micRotationLabel, frontRearZoomLabel, frontTiltLabel, rearTiltLabel, hfBalanceLabel;
        private readonly LedSwitchAssignerControlViewModel inPhase, enableCentre;
        private readonly GenericEnumValueNameAssignerControlViewModel frontWidth, rearWidth;
        private readonly MeterViewModel inputMeter, outputMeter;
        private readonly LedSwitchAssignerControlViewModel micViewSelect;
    }
}
