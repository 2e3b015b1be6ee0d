/*
 * Presents one effects slot as a tree of child view models. Construction creates the display,
 * name, inserted-effect, slot-select, slot-number, deallocated and route LED children and
 * registers them with the container. LoadInScope later binds each child to a named assigner
 * control inside a child scope that carries this slot's Regular index, so it must run after
 * construction. Which route children exist, and which get bound, depends on the live and broadcast
 * family options. Turning the slot-select LED on raises SlotSelected, and HostRackNumber derives a
 * position from Regular and the displayed slot number.
 */
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;

namespace PRIRORA.Effects.ViewModels
{
    public sealed class FxSlotViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Index of this slot, set once by the constructor; LoadInScope copies it into the child
        /// assigner scope and HostRackNumber uses it.
        /// </summary>
        private int _regular;
        private InsertedEffectViewModel _insertedEffect;
        private ValueDisplayStringViewModel _fxNameDisplayStringViewModel;
        private FxDisplayViewModel _fxDisplayViewModel;
        private LedSwitchAssignerControlViewModel _fxSlotSelectViewModel;
        private LabelDisplayViewModel _fxSlotNumberViewModel;
        private LedSwitchAssignerControlViewModel _dspDeallocatedViewModel;
        private StringListAsLedAssignerControlViewModel _inLed;
        private StringListAsLedAssignerControlViewModel _outLed;
        private StringListAsLedAssignerControlViewModel _keyLed;
        private LabelLedViewModel _inLedTextButton;
        private LabelLedViewModel _outLedTextButton;
        private LabelLedViewModel _keyLedTextButton;

        /// <summary>
        /// Chains to the int constructor with Regular 0, so every child is still built.
        /// </summary>
        public FxSlotViewModel()
            : this(0)
        {
        }

        /// <summary>
        /// Stores the index and then builds the children at once, so every property except the
        /// live-family route labels is non-null once construction ends.
        /// </summary>
        public FxSlotViewModel(int regular)
        {
            Regular = regular;
            BuildViewModels();
        }

        public int Regular
        {
            get { return this._regular; }
            private set { this._regular = value; }
        }

        public InsertedEffectViewModel InsertedEffect
        {
            get { return this._insertedEffect; }
            private set => this._insertedEffect = value;
        }

        public ValueDisplayStringViewModel FxNameDisplayStringViewModel
        {
            get { return this._fxNameDisplayStringViewModel; }
            private set { this._fxNameDisplayStringViewModel = value; }
        }

        public FxDisplayViewModel FxDisplayViewModel
        {
            get { return this._fxDisplayViewModel; }
            private set { this._fxDisplayViewModel = value; }
        }

        public LedSwitchAssignerControlViewModel FxSlotSelectViewModel
        {
            get { return this._fxSlotSelectViewModel; }
            private set { this._fxSlotSelectViewModel = value; }
        }

        public LabelDisplayViewModel FxSlotNumber
        {
            get { return this._fxSlotNumberViewModel; }
            private set { this._fxSlotNumberViewModel = value; }
        }

        public LedSwitchAssignerControlViewModel DspDeallocated
        {
            get { return this._dspDeallocatedViewModel; }
            private set { this._dspDeallocatedViewModel = value; }
        }

        public StringListAsLedAssignerControlViewModel RouteInLed
        {
            get { return this._inLed; }
            private set { this._inLed = value; }
        }

        public StringListAsLedAssignerControlViewModel RouteOutLed
        {
            get { return this._outLed; }
            private set { this._outLed = value; }
        }

        public StringListAsLedAssignerControlViewModel RouteKeyLed
        {
            get { return this._keyLed; }
            private set { this._keyLed = value; }
        }

        /// <summary>
        /// Stays null unless Options.Options.IsLiveFamily was true when BuildViewModels ran;
        /// LoadInScope only touches it under the same check.
        /// </summary>
        public LabelLedViewModel RouteIn
        {
            get { return this._inLedTextButton; }
            private set { this._inLedTextButton = value; }
        }

        public LabelLedViewModel RouteOut
        {
            get { return this._outLedTextButton; }
            private set { this._outLedTextButton = value; }
        }

        public LabelLedViewModel RouteKey
        {
            get { return this._keyLedTextButton; }
            private set { this._keyLedTextButton = value; }
        }

        /// <summary>
        /// Recomputed on each read from Regular, the text of FxSlotNumber and the maximum for
        /// AssignerRegularity.HostRack.
        /// </summary>
        public int HostRackNumber
        {
            get
            {
                // A failed parse leaves fxslotnumber at 0, so the result becomes Regular plus one
                // full maximum; Regular 3 with a maximum of 8 gives 3 - (0 - 1) * 8 = 11.
                int.TryParse(this.FxSlotNumber.Value, out int fxslotnumber);
                int numberoffxinonehostrack = AssignerRegularityHelper.Max(AssignerRegularity.HostRack);
                // Example: Regular 10, slot number text "2" and a maximum of 8 give 10 - (2 - 1) *
                // 8 = 2.
                int num = this.Regular - (fxslotnumber - 1) * numberoffxinonehostrack;
                return num;
            }
        }
        private void BuildViewModels()
        {
            // Each assignment both stores the child in its property and passes it to AddChildren,
            // so the container and the properties hold the same instances.
            AddChildren(FxDisplayViewModel = new FxDisplayViewModel(),
                        FxNameDisplayStringViewModel = new ValueDisplayStringViewModel(),
                        InsertedEffect = new InsertedEffectViewModel(),
                        FxSlotSelectViewModel = new LedSwitchAssignerControlViewModel(),
                        FxSlotNumber = new LabelDisplayViewModel(),
                        DspDeallocated = new LedSwitchAssignerControlViewModel(),
                        RouteInLed = new StringListAsLedAssignerControlViewModel(LedColourType.LimeGreen),
                        RouteOutLed = new StringListAsLedAssignerControlViewModel(LedColourType.LimeGreen),
                        RouteKeyLed = new StringListAsLedAssignerControlViewModel(LedColourType.LimeGreen));
            if (Options.Options.IsLiveFamily)
            {
                // The label buttons wrap the LED view models created just above, so they have to
                // be built after them.
                AddChildren(RouteIn = new LabelLedViewModel(RouteInLed),
                            RouteOut = new LabelLedViewModel(RouteOutLed),
                            RouteKey = new LabelLedViewModel(RouteKeyLed));
            }
            // Only the slot-select LED drives SlotSelected; the other LED children raise nothing
            // through this class.
            FxSlotSelectViewModel.BoolLedStateChanged += ToggleMenuItem;
        }

        private void ToggleMenuItem(object sender, EventArgs e)
        {
            // The handler runs on every LED state change, but only a change to on raises
            // SlotSelected, and turning the LED off is ignored.
            if (FxSlotSelectViewModel.BoolLedState)
            {
                OnToggleMenuItem();
            }
        }
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The child scope is made from the caller's scope with this slot's Regular, and the
            // using block disposes it once all the controls are bound.
            using (AssignerScope assignerScope2 = new AssignerScope(assignerScope)
            {
                Regular = Regular
            })
            {
                // This slot-level DSPDeallocated binding is separate from the inserted effect's
                // own DSPDeallocated key, which is loaded under the FXImage. extension.
                assignerScope2.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                {
                    {
                        FxDisplayViewModel,
                        "FXLabel"
                    },

                    {
                        FxNameDisplayStringViewModel,
                        "FXName"
                    },
                    {
                        FxSlotNumber,
                       "FXSlotNo"
                    },
                      {
                        DspDeallocated,
                       "DSPDeallocated"
                    }
                });

                assignerScope2.Extend("FXImage.").Load(InsertedEffect);
                // The slot-select control is built only when the scope's regularity is Rack; under
                // any other regularity it is left unbuilt.
                if (assignerScope2.Regularity == AssignerRegularity.Rack)
                    ((AssignerControlBuilderViewModel)FxSlotSelectViewModel).BuildAssignerControl(assignerScope2, "FXSlotSelect");
                // The live and broadcast checks are independent: live binds each route button as a
                // label plus LED, broadcast binds only the LED, and if both flags are set both
                // bindings happen.
                if (Options.Options.IsLiveFamily)
                {
                    RouteIn.LoadInScope(assignerScope2.Extend("InButton."), "ButtonName", "OnOffLedLabel");
                    RouteOut.LoadInScope(assignerScope2.Extend("OutButton."), "ButtonName", "OnOffLedLabel");
                    RouteKey.LoadInScope(assignerScope2.Extend("KeyButton."), "ButtonName", "OnOffLedLabel");
                }
                if (Options.Options.IsBroadcastFamily)
                {
                    RouteInLed.BuildAssignerControl(assignerScope2.Extend("InButton."), "Led");
                    RouteOutLed.BuildAssignerControl(assignerScope2.Extend("OutButton."), "Led");
                    RouteKeyLed.BuildAssignerControl(assignerScope2.Extend("KeyButton."), "Led");
                }
            }
        }
        public void UpdateNameChange()
        {
            FxNameDisplayStringViewModel.SubmitInput();
        }
        public event EventHandler SlotSelected;

        /// <summary>
        /// Handlers run only if at least one is attached, and they get this slot as the sender.
        /// </summary>
        private void OnToggleMenuItem()
        {
            if (SlotSelected != null)
            {
                SlotSelected(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Sets the effect only on the slot-level display; InsertedEffect.EffectSettings is a
        /// separate FxDisplayViewModel and is left unchanged.
        /// </summary>
        public void RequestSetSelectedEffect(RackEffect effect)
        {
            this.FxDisplayViewModel.RackEffectType = effect;
        }
    }
}
