/*
 * Builds the view model for one strip's quick control label, combining several child label view
 * models into a top and a bottom text area with colours. The constructor creates and registers
 * eight children and relays their input-validity events as this model's own property changes. Load
 * binds the children to assigner controls named under a scope keyed by the strip number.
 * SetPathNameOption decides whether value, colour and LED-state changes on the children trigger a
 * recompute, and RefreshLabels forces one. Each recompute picks the flipped or unflipped layout
 * from the FlipToFader LED state and writes its results through setters that raise change
 * notifications only on real changes.
 */
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.QuickControlLabels.Data
{
    public class QuickControlLabelViewModel : ContainerViewModel
    {
        /// <summary>
        /// Strip number given to the constructor; used only as the channel-independent Regular
        /// value of the assigner scope in Load.
        /// </summary>
        private readonly int strip;
        private readonly QuickControlTitleLabelViewModel _titleLabel;
        private readonly LabelDisplayViewModel _topSwitchLabel;
        private readonly LabelDisplayViewModel _encoderLabel;
        private readonly QuickControlLabelGlowViewModel _glow;
        private readonly QuickControlTitleLabelViewModel _pathNameLabel;
        private readonly LabelDisplayViewModel _faderGainLabel;
        private readonly LedSwitchAssignerControlViewModel _flipToFader;
        private readonly BoolAssignerControlViewModel _pathLock;
        /// <summary>
        /// Backing fields for the computed display state; they are written by UpdateFlippedLabels
        /// and UpdateUnflippedLabels and read by the view through the matching properties.
        /// </summary>
        private string _topQuickControlText;
        private LedColourType _topQuickControlColour;
        private LedColourType _topQuickControlTextColour;
        private string _bottomQuickControlText;
        private LedColourType _bottomQuickControlColour;
        private bool _isSwitch;
        private bool _isFlipped;

        /// <summary>
        /// Every child is both stored in its readonly field and registered through AddChildren
        /// within a single array initializer, so the fields and the registered children are the
        /// same instances.
        /// </summary>
        public QuickControlLabelViewModel(int stripNumber)
        {
            strip = stripNumber;
            AddChildren(new ViewModel[]
            {
                _titleLabel = new QuickControlTitleLabelViewModel(),
                _topSwitchLabel = new LabelDisplayViewModel(),
                _encoderLabel = new LabelDisplayViewModel(),
                _glow = new QuickControlLabelGlowViewModel(),
                _pathNameLabel = new QuickControlTitleLabelViewModel(),
                _faderGainLabel = new LabelDisplayViewModel(),
                _flipToFader = new LedSwitchAssignerControlViewModel(),
                _pathLock = new BoolAssignerControlViewModel()
            });

            // Validity changes on these three children are forwarded as notifications for the
            // pass-through validity properties below, since those properties have no setter of
            // their own to raise them.
            TopSwitchLabel.LabelledFunctionInputValidityChanged
                += OnTopSwitchLabelledFunctionInputValidityChanged;

            EncoderLabel.LabelledFunctionInputValidityChanged
                += OnEncoderLabelledFunctionInputValidityChanged;

            FaderGainLabel.LabelledFunctionInputValidityChanged
                += OnFaderGainLabelledFunctionInputValidityChanged;
        }

        public QuickControlTitleLabelViewModel TitleLabel => _titleLabel;

        public LabelDisplayViewModel TopSwitchLabel => _topSwitchLabel;
        public LabelDisplayViewModel EncoderLabel => _encoderLabel;

        public QuickControlLabelGlowViewModel Glow => _glow;

        public QuickControlTitleLabelViewModel PathNameLabel => _pathNameLabel;

        public LabelDisplayViewModel FaderGainLabel => _faderGainLabel;

        public LedSwitchAssignerControlViewModel FlipToFader => _flipToFader;

        public BoolAssignerControlViewModel PathLock => _pathLock;

        public string TopQuickControlText
        {
            get { return _topQuickControlText; }
            set
            {
                // The inequality check keeps a repeated assignment of the same value from raising
                // PropertyChanged; each recompute reassigns these properties, so unchanged values
                // stay silent.
                if (_topQuickControlText != value)
                {
                    _topQuickControlText = value;
                    OnPropertyChanged(nameof(TopQuickControlText));
                }
            }
        }

        public LedColourType TopQuickControlColour
        {
            get { return _topQuickControlColour; }
            set
            {
                if (_topQuickControlColour != value)
                {
                    _topQuickControlColour = value;
                    OnPropertyChanged(nameof(TopQuickControlColour));
                    // TopQuickControlHasColour is derived from this value, so it is notified
                    // alongside; for example a change from NoColour to a colour turns it from
                    // false to true.
                    OnPropertyChanged(nameof(TopQuickControlHasColour));
                }
            }
        }

        public LedColourType TopQuickControlTextColour
        {
            get { return _topQuickControlTextColour; }
            set
            {
                if (_topQuickControlTextColour != value)
                {
                    _topQuickControlTextColour = value;
                    OnPropertyChanged(nameof(TopQuickControlTextColour));
                }
            }
        }

        public string BottomQuickControlText
        {
            get { return _bottomQuickControlText; }
            set
            {
                if (_bottomQuickControlText != value)
                {
                    _bottomQuickControlText = value;
                    OnPropertyChanged(nameof(BottomQuickControlText));
                }
            }
        }

        public LedColourType BottomQuickControlColour
        {
            get { return _bottomQuickControlColour; }
            set
            {
                if (_bottomQuickControlColour != value)
                {
                    _bottomQuickControlColour = value;
                    OnPropertyChanged(nameof(BottomQuickControlColour));
                    // Raised for the same reason as the top colour: BottomQuickControlHasColour
                    // depends only on this value.
                    OnPropertyChanged(nameof(BottomQuickControlHasColour));
                }
            }
        }

        /// <summary>
        /// Read straight from the child each time; the change handlers below keep bindings on it
        /// current.
        /// </summary>
        public InputValidity EncoderLabelledFunctionInputValidity
            => EncoderLabel.LabelledFunctionInputValidity;

        public InputValidity TopSwitchLabelledFunctionInputValidity
            => TopSwitchLabel.LabelledFunctionInputValidity;

        public InputValidity FaderGainLabelledFunctionInputValidity
            => FaderGainLabel.LabelledFunctionInputValidity;

        /// <summary>
        /// True for any colour other than NoColour; the unflipped layout sets the top colour to
        /// NoColour, so after an unflipped recompute this is false.
        /// </summary>
        public bool TopQuickControlHasColour => TopQuickControlColour != LedColourType.NoColour;

        public bool BottomQuickControlHasColour => BottomQuickControlColour != LedColourType.NoColour;

        public bool IsSwitch
        {
            get { return _isSwitch; }
            set
            {
                // Both recompute methods first set this to false and then possibly to true, so a
                // strip that stays a switch raises two notifications, one for each change.
                if (_isSwitch != value)
                {
                    _isSwitch = value;
                    OnPropertyChanged(nameof(IsSwitch));
                }
            }
        }

        public bool IsFlipped
        {
            get { return _isFlipped; }
            set
            {
                if (_isFlipped != value)
                {
                    _isFlipped = value;
                    OnPropertyChanged(nameof(IsFlipped));
                }
            }
        }

        /// <summary>
        /// Base loading runs first, then the children are loaded and their assigner controls built
        /// inside a scope keyed channel-independently by strip and extended with the
        /// QuickControlLabelControls. prefix.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (var assignerScope = new AssignerScope
            {
                Regularity = AssignerRegularity.ChannelIndependent,
                Regular = strip
            })
            using (var scope = assignerScope.Extend("QuickControlLabelControls."))
            {
                // Children are loaded within the extended scope before BuildAssignerControls pairs
                // each one with its name string.
                LoadAllScopedChildren(scope);

                // Each child is mapped to a name matching its property name; the same eight
                // children registered in the constructor appear here.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    {TitleLabel, "TitleLabel"},
                    {TopSwitchLabel, "TopSwitchLabel"},
                    {EncoderLabel, "EncoderLabel"},
                    {Glow, "Glow"},
                    {PathNameLabel, "PathNameLabel"},
                    {FaderGainLabel, "FaderGainLabel"},
                    {FlipToFader, "FlipToFader"},
                    {PathLock, "PathLock"}
                });
            }
        }

        #region methods

        private void OnEncoderLabelledFunctionInputValidityChanged(object sender, EventArgs e)
        {
            // Relays the child's event as a property change of this model.
            OnPropertyChanged(nameof(EncoderLabelledFunctionInputValidity));
        }

        private void OnTopSwitchLabelledFunctionInputValidityChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(TopSwitchLabelledFunctionInputValidity));
        }

        private void OnFaderGainLabelledFunctionInputValidityChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(FaderGainLabelledFunctionInputValidity));
        }

        /// <summary>
        /// Turns live updating of the quick control labels on or off
        /// </summary>
        /// <param name="isOptionSet">Pass in 'true' to update the labels when their sources change</param>
        public void SetPathNameOption(bool isOptionSet)
        {
            // first, remove event handlers
            TopSwitchLabel.ValueChanged -= OnLabelChanged;
            // Removing every handler before adding means repeated calls with true leave exactly
            // one subscription each, and a call with false leaves none; removing a handler that
            // was never added has no effect.
            TopSwitchLabel.MainColourChanged -= OnLabelChanged;

            TitleLabel.ValueChanged -= OnLabelChanged;
            EncoderLabel.ValueChanged -= OnLabelChanged;
            EncoderLabel.MainColourChanged -= OnLabelChanged;

            PathNameLabel.ValueChanged -= OnLabelChanged;

            FaderGainLabel.ValueChanged -= OnLabelChanged;
            FaderGainLabel.MainColourChanged -= OnLabelChanged;

            FlipToFader.BoolLedStateChanged -= OnLabelChanged;

            // This handler is separate from OnLabelChanged because it needs the property name to
            // filter on LongFunctionLegend.
            FaderGainLabel.PropertyChanged -= OnFaderGainLabelPropertyChanged;

            // now, if wanted, add them.
            if (isOptionSet)
            {
                // Title and path name labels listen only for value changes, while top switch,
                // encoder and fader gain labels also listen for main colour changes, matching
                // which colours the layouts read.
                TopSwitchLabel.ValueChanged += OnLabelChanged;
                TopSwitchLabel.MainColourChanged += OnLabelChanged;

                TitleLabel.ValueChanged += OnLabelChanged;
                EncoderLabel.ValueChanged += OnLabelChanged;
                EncoderLabel.MainColourChanged += OnLabelChanged;

                PathNameLabel.ValueChanged += OnLabelChanged;

                FaderGainLabel.ValueChanged += OnLabelChanged;
                FaderGainLabel.MainColourChanged += OnLabelChanged;

                // The LED state chooses between the flipped and unflipped layouts, so its change
                // triggers a full recompute.
                FlipToFader.BoolLedStateChanged += OnLabelChanged;

                FaderGainLabel.PropertyChanged += OnFaderGainLabelPropertyChanged;
            }
        }

        /// <summary>
        /// Recomputes the labels on demand, whether or not SetPathNameOption has subscribed the
        /// handlers.
        /// </summary>
        public void RefreshLabels()
        {
            // The null EventArgs is never read by OnLabelChanged.
            OnLabelChanged(this, null);
        }

        /// <summary>
        /// Refreshes display when something changes
        /// </summary>
        private void OnLabelChanged(object sender, EventArgs e)
        {
            // A lit LED selects the flipped layout, an unlit one the unflipped layout.
            if (FlipToFader.BoolLedState)
                UpdateFlippedLabels();
            else
                UpdateUnflippedLabels();
        }

        private void OnFaderGainLabelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (FlipToFader.BoolLedState)
            {
                // Only the flipped layout reads LongFunctionLegend, so changes of other
                // properties, or any change while unflipped, are ignored.
                if (e.PropertyName == "LongFunctionLegend")
                {
                    UpdateFlippedLabels();
                }
            }
        }

        /// <summary>
        /// Unflipped layout: the bottom area shows the path name coloured by the fader gain label,
        /// and the top area shows either the encoder or the top switch text, with no top background
        /// colour.
        /// </summary>
        private void UpdateUnflippedLabels()
        {
            IsSwitch = false;
            TopQuickControlColour = LedColourType.NoColour;
            BottomQuickControlColour = FaderGainLabel.MainColour;
            BottomQuickControlText = PathNameLabel.LabelDisplayText;

            // An empty encoder text marks the strip as a switch; for example with encoder text
            // empty and top switch text set, the top shows the top switch text in its colour and
            // IsSwitch ends true.
            if (EncoderLabel.LabelDisplayText.Length == 0)
            {
                IsSwitch = true;
                TopQuickControlText = TopSwitchLabel.LabelDisplayText;
                TopQuickControlTextColour = TopSwitchLabel.MainColour;
            }
            else
            {
                TopQuickControlTextColour = EncoderLabel.MainColour;
                // A temporary title value takes priority over the encoder text; in every other
                // case the encoder text is shown.
                if (TitleLabel.IsLabelTempValue)
                {
                    TopQuickControlText = TitleLabel.LabelDisplayText;
                }
                else if (PathNameLabel.IsLabelTempValue)
                {
                    TopQuickControlText = EncoderLabel.LabelDisplayText;
                }
                else
                {
                    TopQuickControlText = EncoderLabel.LabelDisplayText;
                }
            }

            // Mirrors the LED state so the view can reflect which layout was last applied.
            IsFlipped = FlipToFader.BoolLedState;
        }

        /// <summary>
        /// Flipped layout: the encoder colour becomes the top background, the top text has no
        /// colour and the bottom is gray; texts come from the title, path name, top switch and
        /// fader gain legend.
        /// </summary>
        private void UpdateFlippedLabels()
        {
            IsSwitch = false;
            TopQuickControlTextColour = LedColourType.NoColour;
            BottomQuickControlColour = LedColourType.GrayColour;
            TopQuickControlColour = EncoderLabel.MainColour;

            // An empty fader gain legend marks the strip as a switch, so the bottom shows the top
            // switch text instead.
            if (FaderGainLabel.LongFunctionLegend.Length == 0)
            {
                IsSwitch = true;
                BottomQuickControlText = TopSwitchLabel.LabelDisplayText;

                // A temporary title value overrides the path name on top.
                if (TitleLabel.IsLabelTempValue)
                {
                    TopQuickControlText = TitleLabel.LabelDisplayText;
                }
                else
                {
                    TopQuickControlText = PathNameLabel.LabelDisplayText;
                }
            }
            else
            {
                // Four cases on the two temporary flags: both set puts title over path name; title
                // alone puts title over legend; path name alone puts its pre-temporary text over
                // its temporary text; neither puts path name over legend.
                if (TitleLabel.IsLabelTempValue && PathNameLabel.IsLabelTempValue)
                {
                    TopQuickControlText = TitleLabel.LabelDisplayText;
                    BottomQuickControlText = PathNameLabel.LabelDisplayText;
                }
                else if (TitleLabel.IsLabelTempValue)
                {
                    TopQuickControlText = TitleLabel.LabelDisplayText;
                    BottomQuickControlText = FaderGainLabel.LongFunctionLegend;
                }
                else if (PathNameLabel.IsLabelTempValue)
                {
                    // Showing the pre-temporary path name on top lets the temporary path name
                    // appear below it at the same time.
                    TopQuickControlText = PathNameLabel.PreTempLabelDisplayText;
                    BottomQuickControlText = PathNameLabel.LabelDisplayText;
                }
                else
                {
                    TopQuickControlText = PathNameLabel.LabelDisplayText;
                    BottomQuickControlText = FaderGainLabel.LongFunctionLegend;
                }
            }

            // Set last, after all texts and colours, as in the unflipped layout.
            IsFlipped = FlipToFader.BoolLedState;
        }

        #endregion
    }
}
