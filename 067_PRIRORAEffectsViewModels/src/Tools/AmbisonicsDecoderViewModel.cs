/*
 * Exposes the controls of an ambisonics decoder panel as child view models: channel ordering and
 * scaling switches, three listener-orientation values, output-target switches and per-target
 * option switches. The constructor creates every child inside one array handed to the container,
 * then listens to the two output-target switches so that a change of target presses the matching
 * tile-selection switch. LoadInScope later binds each child into an assigner scope under a name
 * string equal to its property name. The readonly fields are assigned once in the constructor and
 * never replaced, so the properties always return the same instances that were registered.
 */
#region Using Directives

using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

#endregion

namespace PRIRORA.Effects.ViewModels.Tools
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    /// <summary>
    /// Holds 28 child controls: 25 LED switches and three real-valued orientation controls. It is
    /// both a container of children and something a caller can load into an assigner scope.
    /// </summary>
    public class AmbisonicsDecoderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Fields

        // Ambisonic Channel Ordering
        readonly LedSwitchAssignerControlViewModel fuMaOrder;
        readonly LedSwitchAssignerControlViewModel acnOrder;

        // Ambisonic Scaling
        readonly LedSwitchAssignerControlViewModel normFuMa;
        readonly LedSwitchAssignerControlViewModel norm3D;
        readonly LedSwitchAssignerControlViewModel semiNorm3D;

        // Listener Orientation
        readonly SelectableRealAssignerControlData roll, pitch, yaw;

        // Decoder Option
        readonly LedSwitchAssignerControlViewModel outputTargetMultiSpeaker, outputTargetBinaural;

        // Output Target Selection
        readonly LedSwitchAssignerControlViewModel selectMultiSpeakerTileControls, selectBinauralTileControls;

        // Multi-speaker Decoding Type
        readonly LedSwitchAssignerControlViewModel multiSpeakerDecTypeEmigrator, multiSpeakerDecTypeDecopro, multiSpeakerDecTypeWigware;

        // Binaural Virtual Speaker Position 
        readonly LedSwitchAssignerControlViewModel binauralVirtualSpeakers2D4, binauralVirtualSpeakers2D8, binauralVirtualSpeakers2D12, binauralVirtualSpeakers2D24; // 2D
        readonly LedSwitchAssignerControlViewModel binauralVirtualSpeakers3D6, binauralVirtualSpeakers3D8, binauralVirtualSpeakers3D12;  // 3D

        // Binaural HRTF Data Selection
        readonly LedSwitchAssignerControlViewModel binauralHrtfDataMit, binauralHrtfDataFhk;

        // Binaural Shelf Filter Frequency
        readonly LedSwitchAssignerControlViewModel binauralShelfFreq400, binauralShelfFreq500, binauralShelfFreq600, binauralShelfFreq700;

        #endregion

        #region Constructors

        public AmbisonicsDecoderViewModel()
        {
            // Each field is assigned inside the array initializer, so every child exists and is
            // stored in its field before AddChildren runs. The array order is the order in which
            // the children reach the container.
            base.AddChildren(new ViewModel[] {
                fuMaOrder = new LedSwitchAssignerControlViewModel(), acnOrder = new LedSwitchAssignerControlViewModel(),
                normFuMa = new LedSwitchAssignerControlViewModel(), norm3D = new LedSwitchAssignerControlViewModel(), semiNorm3D = new LedSwitchAssignerControlViewModel(),
                roll = new SelectableRealAssignerControlData(), pitch = new SelectableRealAssignerControlData(), yaw = new SelectableRealAssignerControlData(),
                outputTargetMultiSpeaker = new LedSwitchAssignerControlViewModel(), outputTargetBinaural = new LedSwitchAssignerControlViewModel(),
                selectMultiSpeakerTileControls = new LedSwitchAssignerControlViewModel(), selectBinauralTileControls = new LedSwitchAssignerControlViewModel(),
                multiSpeakerDecTypeEmigrator = new LedSwitchAssignerControlViewModel(), multiSpeakerDecTypeDecopro = new LedSwitchAssignerControlViewModel(), multiSpeakerDecTypeWigware = new LedSwitchAssignerControlViewModel(),
                binauralVirtualSpeakers2D4 = new LedSwitchAssignerControlViewModel(), binauralVirtualSpeakers2D8 = new LedSwitchAssignerControlViewModel(), binauralVirtualSpeakers2D12 = new LedSwitchAssignerControlViewModel(), binauralVirtualSpeakers2D24 = new LedSwitchAssignerControlViewModel(),
                binauralVirtualSpeakers3D6 = new LedSwitchAssignerControlViewModel(), binauralVirtualSpeakers3D8 = new LedSwitchAssignerControlViewModel(), binauralVirtualSpeakers3D12 = new LedSwitchAssignerControlViewModel(),
                binauralHrtfDataMit = new LedSwitchAssignerControlViewModel(), binauralHrtfDataFhk = new LedSwitchAssignerControlViewModel(),
                binauralShelfFreq400 = new LedSwitchAssignerControlViewModel(), binauralShelfFreq500 = new LedSwitchAssignerControlViewModel(), binauralShelfFreq600 = new LedSwitchAssignerControlViewModel(), binauralShelfFreq700 = new LedSwitchAssignerControlViewModel()
            });

            // These subscriptions must follow the array above. The properties return the fields,
            // which stay null until the initializer has run, so subscribing earlier would throw
            // NullReferenceException. Both switches share one handler, so a change on either one
            // re-evaluates the target.
            OutputTargetMultiSpeaker.BoolLedStateChanged += OnOutputTargetChanged;
            OutputTargetBinaural.BoolLedStateChanged += OnOutputTargetChanged;
        }

        #endregion

        #region Properties

        #region Ambisonic Channel Ordering

        public LedSwitchAssignerControlViewModel FuMaOrder { get { return fuMaOrder; } }
        public LedSwitchAssignerControlViewModel AcnOrder { get { return acnOrder; } }

        #endregion

        #region Ambisonic Scaling

        public LedSwitchAssignerControlViewModel NormFuMa { get { return normFuMa; } }
        public LedSwitchAssignerControlViewModel Norm3D { get { return norm3D; } }
        public LedSwitchAssignerControlViewModel SemiNorm3D { get { return semiNorm3D; } }

        #endregion

        #region Listener Orientation 

        public SelectableRealAssignerControlData Roll { get { return roll; } }
        public SelectableRealAssignerControlData Pitch { get { return pitch; } }
        public SelectableRealAssignerControlData Yaw { get { return yaw; } }

        #endregion

        #region Output Target Selection

        public LedSwitchAssignerControlViewModel OutputTargetMultiSpeaker { get { return outputTargetMultiSpeaker; } }
        public LedSwitchAssignerControlViewModel OutputTargetBinaural { get { return outputTargetBinaural; } }
        /// <summary>
        /// OnOutputTargetChanged presses these from code to bring up the tile controls for the
        /// active target. They are also registered as ordinary assigner controls in LoadInScope.
        /// </summary>
        public LedSwitchAssignerControlViewModel SelectMultiSpeakerTileControls { get { return selectMultiSpeakerTileControls; } }
        public LedSwitchAssignerControlViewModel SelectBinauralTileControls { get { return selectBinauralTileControls; } }

        #endregion       

        #region Multi-speaker Decoding Type

        public LedSwitchAssignerControlViewModel MultiSpeakerDecTypeEmigrator { get { return multiSpeakerDecTypeEmigrator; } }
        public LedSwitchAssignerControlViewModel MultiSpeakerDecTypeDecopro { get { return multiSpeakerDecTypeDecopro; } }
        public LedSwitchAssignerControlViewModel MultiSpeakerDecTypeWigware { get { return multiSpeakerDecTypeWigware; } }

        #endregion

        #region Binaural Virtual Speaker Position

        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers2D4 { get { return binauralVirtualSpeakers2D4; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers2D8 { get { return binauralVirtualSpeakers2D8; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers2D12 { get { return binauralVirtualSpeakers2D12; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers2D24 { get { return binauralVirtualSpeakers2D24; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers3D6 { get { return binauralVirtualSpeakers3D6; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers3D8 { get { return binauralVirtualSpeakers3D8; } }
        public LedSwitchAssignerControlViewModel BinauralVirtualSpeakers3D12 { get { return binauralVirtualSpeakers3D12; } }

        #endregion

        #region Binaural HRTF Data Selection 

        public LedSwitchAssignerControlViewModel BinauralHrtfDataMit { get { return binauralHrtfDataMit; } }
        public LedSwitchAssignerControlViewModel BinauralHrtfDataFhk { get { return binauralHrtfDataFhk; } }

        #endregion

        #region Binaural Shelf Filter Frequency

        public LedSwitchAssignerControlViewModel BinauralShelfFreq400 { get { return binauralShelfFreq400; } }
        public LedSwitchAssignerControlViewModel BinauralShelfFreq500 { get { return binauralShelfFreq500; } }
        public LedSwitchAssignerControlViewModel BinauralShelfFreq600 { get { return binauralShelfFreq600; } }
        public LedSwitchAssignerControlViewModel BinauralShelfFreq700 { get { return binauralShelfFreq700; } }

        #endregion

        #endregion

        #region Methods 

        /// <summary>
        /// Runs on any LED-state change of either output-target switch and presses the
        /// tile-selection switch of whichever target is lit. Multi-speaker is checked first, so if
        /// both are lit the binaural tiles are not selected, and if neither is lit nothing is
        /// pressed. It also fires when a switch turns off. For example, binaural going off while
        /// multi-speaker is on presses the multi-speaker selection again.
        /// </summary>
        void OnOutputTargetChanged(object sender = null, EventArgs e = null)
        {
            if (OutputTargetMultiSpeaker.BoolLedState)
                SelectMultiSpeakerTileControls.SendPress();
            else if (OutputTargetBinaural.BoolLedState)
                SelectBinauralTileControls.SendPress();
        }

        /// <summary>
        /// The base class loads the scoped children first, and only then are the named assigner
        /// controls built for them.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadAllScopedChildren(assignerScope);

            // Maps each child to a name string that matches its property name. The collection
            // initializer adds entries through Dictionary.Add, so listing the same child twice
            // would throw ArgumentException; the name strings are not checked for uniqueness here.
            // A new control needs a field, an entry in the constructor array, a property and an
            // entry in this map.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, String>
            {
                { FuMaOrder, "FuMaOrder" },
                { AcnOrder, "AcnOrder" },
                { NormFuMa, "NormFuMa" },
                { Norm3D, "Norm3D" },
                { SemiNorm3D, "SemiNorm3D" },
                { Roll, "Roll" },
                { Pitch, "Pitch" },
                { Yaw, "Yaw" },
                { OutputTargetMultiSpeaker, "OutputTargetMultiSpeaker" },
                { OutputTargetBinaural, "OutputTargetBinaural" },
                { SelectMultiSpeakerTileControls, "SelectMultiSpeakerTileControls" },
                { SelectBinauralTileControls, "SelectBinauralTileControls" },
                { MultiSpeakerDecTypeEmigrator, "MultiSpeakerDecTypeEmigrator" },
                { MultiSpeakerDecTypeDecopro, "MultiSpeakerDecTypeDecopro" },
                { MultiSpeakerDecTypeWigware, "MultiSpeakerDecTypeWigware" },
                { BinauralVirtualSpeakers2D4, "BinauralVirtualSpeakers2D4" },
                { BinauralVirtualSpeakers2D8, "BinauralVirtualSpeakers2D8" },
                { BinauralVirtualSpeakers2D12, "BinauralVirtualSpeakers2D12" },
                { BinauralVirtualSpeakers2D24, "BinauralVirtualSpeakers2D24" },
                { BinauralVirtualSpeakers3D6, "BinauralVirtualSpeakers3D6" },
                { BinauralVirtualSpeakers3D8, "BinauralVirtualSpeakers3D8" },
                { BinauralVirtualSpeakers3D12, "BinauralVirtualSpeakers3D12" },
                { BinauralHrtfDataMit, "BinauralHrtfDataMit" },
                { BinauralHrtfDataFhk, "BinauralHrtfDataFhk" },
                { BinauralShelfFreq400, "BinauralShelfFreq400" },
                { BinauralShelfFreq500, "BinauralShelfFreq500" },
                { BinauralShelfFreq600, "BinauralShelfFreq600" },
                { BinauralShelfFreq700, "BinauralShelfFreq700" }
            });
        }

        #endregion
    }
}
