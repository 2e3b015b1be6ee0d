/*
 * Models one Dante card port and keeps its controls as children, built in the constructor and
 * bound to assigner names in Load. The controls are a fitted LED, a sample-rate-converter switch,
 * a recorder host, the network device name, a virtual tie-line count and range, and a parameter
 * display. It also keeps a derived flag, SampleRateIsMismatchedWithConsole. The flag is recomputed
 * whenever the SRC switch, the inherited peripheral sample rate or the shared console sample rate
 * changes. Dispose must run to drop those subscriptions, above all the one on the static console
 * sample rate instance.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.SystemCapabilities;
using ViewModel;

namespace PRIRORA.ViewModel.IO
{
    public class DanteBulkIOViewModel : MadiPortViewModel
    {
        private RecorderHostViewModel recorderSource;
        private bool sampleRateIsMismatchedWithConsole;
        private LedAssignerControlViewModel isFitted;
        private LedSwitchAssignerControlViewModel srcIn;
        private ValueDisplayStringViewModel networkDeviceName;
        private ValueDisplayStringViewModel virtualTieLinesCount;
        private RealAsIntAssignerControlViewModel virtualTieLineMinAndMax;

        internal DanteBulkIOViewModel()
            : base(AssignerRegularity.Precondition | AssignerRegularity.Variable, 1, 0)
        {
            PortNumber = 1;

            // The properties are assigned inside this initializer, so SrcIn exists before the
            // subscriptions below use it.
            AddChildren(new UIFramework.ViewModel[]
            {
                IsFitted = new LedAssignerControlViewModel(),
                SrcIn = new LedSwitchAssignerControlViewModel(), 
                recorderSource = new RecorderHostViewModel("Dante"),
                NetworkDeviceName = new ValueDisplayStringViewModel(),
                VirtualTieLinesCount = new ValueDisplayStringViewModel(),
                VirtualTieLineMinAndMax = new RealAsIntAssignerControlViewModel(),
                SelectedValueDisplayString = new ValueDisplayStringViewModel(),
            });

            // Monitor incoming sample rate against current system sample rate so that we can show a mismatch warning in GUI.
            SrcIn.BoolLedStateChanged += OnSrcInChanged;
            PeripheralSampleRate.ValueChanged += OnPeripheralSampleRateChanged;
            ConsoleSampleRate.CurrentChanged += OnConsoleSampleRateChanged;

            // Sets the initial flag once; after this only the three change handlers recalculate
            // it.
            UpdateSampleRateMismatch();
        }

        /// <summary>
        /// This is a shared singleton whose events outlive this object, which is why Dispose
        /// unsubscribes from it explicitly.
        /// </summary>
        private static SampleRateViewModel ConsoleSampleRate
        {
            get { return SampleRateViewModel.Instance; }
        }

        public LedAssignerControlViewModel IsFitted
        {
            get { return isFitted; }
            private set { isFitted = value; }
        }

        public LedSwitchAssignerControlViewModel SrcIn
        {
            get { return srcIn; }
            private set { srcIn = value; }
        }

        public RecorderViewModel Recorder
        {
            get { return recorderSource.Recorder; }
        }

        public ValueDisplayStringViewModel NetworkDeviceName
        {
            get { return networkDeviceName; }
            private set { networkDeviceName = value; }
        }

        public ValueDisplayStringViewModel VirtualTieLinesCount
        {
            get { return virtualTieLinesCount; }
            private set { virtualTieLinesCount = value; }
        }

        public RealAsIntAssignerControlViewModel VirtualTieLineMinAndMax
        {
            get { return virtualTieLineMinAndMax; }
            private set { virtualTieLineMinAndMax = value; }
        }

        public bool SampleRateIsMismatchedWithConsole
        {
            get { return sampleRateIsMismatchedWithConsole; }
            private set
            {
                // PropertyChanged is raised only on a real change, so a recalculation that gives
                // the same result causes no GUI refresh.
                if (sampleRateIsMismatchedWithConsole == value)
                    return;

                sampleRateIsMismatchedWithConsole = value;
                OnPropertyChanged("SampleRateIsMismatchedWithConsole");
            }
        }

        // consider also peripheral/card sample rate
        private void UpdateSampleRateMismatch()
        {
            // A mismatch is reported only when SRC is off and the two rates differ. With SRC on
            // the flag is false whatever the rates are. With SRC off, equal peripheral and console
            // rates give false and different rates give true.
            SampleRateIsMismatchedWithConsole = !SrcIn.BoolLedState
                && !(PeripheralSampleRate.Value == ConsoleSampleRate.Current);
        }

        // consider peripheral/card sample rate change
        private void OnPeripheralSampleRateChanged(object sender, EventArgs e)
        {
            UpdateSampleRateMismatch();
        }

        // consider console sample rate change
        private void OnConsoleSampleRateChanged(object sender, EventArgs e)
        {
            UpdateSampleRateMismatch();
        }

        // consider SRC powered on
        private void OnSrcInChanged(object sender, EventArgs e)
        {
            UpdateSampleRateMismatch();
        }

        public override void Load()
        {
            base.Load();

            // The scope is disposed at the end of the block, after the recorder host and every
            // control have been built in it.
            using (var scopeInfo = BuildAssignerScope(""))
            {
                scopeInfo.Load(recorderSource);

                // Keys are the child controls and values the assigner names they bind to; IsFitted
                // binds to "CardIsFitted" and the inherited SelectedValueDisplayString to
                // "ParamDisplay".
                Extensions.BuildAssignerControls(scopeInfo, new Dictionary<IBuildsAssignerControl, string>
                {
                    { IsFitted, "CardIsFitted" },
                    { SrcIn, "SrcIn" },
                    { NetworkDeviceName, "NetworkDeviceName" },
                    { VirtualTieLinesCount, "VirtualTieLinesCount" },
                    { VirtualTieLineMinAndMax, "VirtualTieLineMinAndMax" },
                    { SelectedValueDisplayString, "ParamDisplay" }
                });
            }
        }

        #region IDisposable members

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if an unsubscribe throws.
            try
            {
                if (disposing)
                {
                    // The static console rate instance lives on, so without this it would keep
                    // calling OnConsoleSampleRateChanged on a disposed object.
                    ConsoleSampleRate.CurrentChanged -= OnConsoleSampleRateChanged;
                    // SrcIn is set to null further down, so on a repeated Dispose this check skips
                    // the unsubscribe instead of throwing.
                    if (SrcIn != null) SrcIn.BoolLedStateChanged -= OnSrcInChanged;
                    if (PeripheralSampleRate != null) PeripheralSampleRate.ValueChanged -= OnPeripheralSampleRateChanged;

                    // References are cleared only after the unsubscribes above, which still need
                    // to read SrcIn.
                    SelectedValueDisplayString = null;
                    VirtualTieLinesCount = null;
                    VirtualTieLineMinAndMax = null;
                    NetworkDeviceName = null;
                    recorderSource = null;
                    IsFitted = null;
                    SrcIn = null;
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
