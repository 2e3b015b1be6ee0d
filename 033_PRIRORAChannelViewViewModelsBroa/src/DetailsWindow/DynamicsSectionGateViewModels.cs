/*
 * Builds the view-model tree for a gate: a status meter with its enable switch, and the full set
 * of gate controls for one dynamics channel. Each class creates its children once in its
 * constructor, stores them through private setters and hands them to AddChildren. When LoadInScope
 * is called, each class extends the incoming scope with "GateStatusMeter." or "Gate.", runs
 * LoadAllScopedChildren against that extended scope, and then registers its own switches by name.
 * The In switch is shared: both the transfer function and the timing view model receive it as
 * their InCircuitSwitch.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class DynamicsSectionGateStatusMeterViewModel :
      ContainerViewModel, IDisableableMeterValue, ILoadsInAssignerScope
    {
        #region Fields
        private MeterViewModel meterValue;
        private LedSwitchAssignerControlViewModel enabled;
        #endregion Fields

        #region Construction
        public DynamicsSectionGateStatusMeterViewModel()
        {
            AddChildren(new PRIRORA.UIFramework.ViewModel[] 
            {
                 MeterValue = new MeterViewModel(), 
                 Enabled = new LedSwitchAssignerControlViewModel() 
            });
        }
        #endregion Construction

        #region Properties
        public MeterViewModel MeterValue 
        {
            get { return meterValue; }
            private set
            {
                meterValue = value;
            }
        }
        public LedSwitchAssignerControlViewModel Enabled
        {
            get { return enabled; }
            private set
            {
                enabled = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The using block disposes the extended scope only after both calls inside it have
            // run. This keeps child loading and the name registration below in the same scope.
            using (AssignerScope scope = assignerScope.Extend("GateStatusMeter."))
            {
                LoadAllScopedChildren(scope);

                // Keys are the control instances, so passing one instance twice would make the
                // collection initializer throw ArgumentException. "Value" and "Enabled" are the
                // names used inside the "GateStatusMeter." scope.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { MeterValue, "Value" },
                    { Enabled, "Enabled" },
                });
            }
        }
        #endregion ILoadsInAssignerScope Members
    }



    /// <summary>
    /// Logic behind the Gate controls for a single dynamics channel.
    /// </summary>
    public class DynamicsSectionGateViewModel : ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        /// <summary>
        /// The setter is used only by the constructor, so the same instance is exposed as In and
        /// handed to TransferFunction and Timing. Replacing it later would leave those two holding
        /// the old switch.
        /// </summary>
        private LedSwitchAssignerControlViewModel in_;
        private LedSwitchAssignerControlViewModel reset;
        private LedSwitchAssignerControlViewModel keySolo;
        private LedSwitchAssignerControlViewModel useExtKey;
        private DynamicsSectionCompGateFilterViewModel filter;
        private LedSwitchAssignerControlViewModel peakMode;
        private MmDynamicsSectionGateTransferFunctionViewModel transferFunction;
        private LedSwitchAssignerControlViewModel expanderMode;
        private CompGateTimingViewModel timing;
        #endregion Fields

        #region Construction
        public DynamicsSectionGateViewModel()
        {
            // Array elements are evaluated left to right, so In is already assigned when the
            // TransferFunction and Timing object initializers read it. If In were created after
            // them, both would get a null InCircuitSwitch.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                In = new LedSwitchAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel(),
                KeySolo = new LedSwitchAssignerControlViewModel(),
                UseExtKey = new LedSwitchAssignerControlViewModel(),
                Filter = new DynamicsSectionCompGateFilterViewModel(),
                PeakMode = new LedSwitchAssignerControlViewModel(), 
                  TransferFunction = new MmDynamicsSectionGateTransferFunctionViewModel()
                    { InCircuitSwitch = In },
                ExpanderMode = new LedSwitchAssignerControlViewModel(),
                Timing = new CompGateTimingViewModel(DynTimePlotType.StartClosed) 
                    { InCircuitSwitch = In }
            });
        }
        #endregion Construction

        #region Properties
        public LedSwitchAssignerControlViewModel In 
        {
            get { return in_; }
            private set
            {
                in_ = value;
            }
        }
        public LedSwitchAssignerControlViewModel Reset
        {
            get { return reset; }
            private set
            {
                reset = value;
            }
        }
        public LedSwitchAssignerControlViewModel KeySolo
        {
            get { return keySolo; }
            private set
            {
                keySolo = value;
            }
        }
        public LedSwitchAssignerControlViewModel UseExtKey
        {
            get { return useExtKey; }
            private set
            {
                useExtKey = value;
            }
        }
        public DynamicsSectionCompGateFilterViewModel Filter 
        {
            get { return filter; }
            private set
            {
                filter = value;
            }
        }
        public LedSwitchAssignerControlViewModel PeakMode
        {
            get { return peakMode; }
            private set
            {
                peakMode = value;
            }
        }
        public MmDynamicsSectionGateTransferFunctionViewModel TransferFunction 
        {
            get { return transferFunction; }
            private set
            {
                transferFunction = value;
            }
        }
        public LedSwitchAssignerControlViewModel ExpanderMode
        {
            get { return expanderMode; }
            private set
            {
                expanderMode = value;
            }
        }
        public CompGateTimingViewModel Timing
        {
            get { return timing; }
            private set
            {
                timing = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (AssignerScope scope = assignerScope.Extend("Gate."))
            {
                LoadAllScopedChildren(scope);

                // Only the six LED switches are named here. Filter, TransferFunction and Timing
                // are absent from the dictionary, so any names they receive can only come from the
                // LoadAllScopedChildren call above.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { In, "In" },
                    { Reset, "Reset" },
                    { KeySolo, "KeySolo" },
                    { UseExtKey, "UseExtKey" },
                    { PeakMode, "PeakMode" },
                    { ExpanderMode, "ExpanderMode" }
                });
            }
        }
        #endregion ILoadsInAssignerScope Members
    }
}
