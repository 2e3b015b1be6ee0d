/*
 * Builds the view model for a BBC PPM meter bridge, made of three LED switches and two
 * BbcPpmMeterViewModel meters that are all added as children at construction. LoadInScope binds
 * the two meters to the scope first and then binds the switches by fixed names. On its first call
 * it also creates an event control named from the scope prefix plus "NumLegs". When that control
 * reports an integer, the value is stored in NumLegs and copied to both meters, so the meters
 * follow only leg counts that arrive through the control.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class BbcPpmViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public const int NumMeters = 4;

        #region Construction
        /// <summary>
        /// Both meters get the same four scale strings and differ only in the final flag, which is
        /// false for the left/right meter and true for the mid/side meter; the empty defaults are
        /// passed through unchanged.
        /// </summary>
        public BbcPpmViewModel( string meterScaleMono = "", string meterScaleLeftRight = "", string meterScaleMidSide = "", string meterScaleFrame = "" )
        {
            AddChildren( s20 = new LedSwitchAssignerControlViewModel(),
                         meterBridgeShowMidSide = new LedSwitchAssignerControlViewModel(),
                         meterBridgeShowLeftRight = new LedSwitchAssignerControlViewModel()  );

            AddChildren( meterLeftRight = new BbcPpmMeterViewModel(meterScaleMono, meterScaleLeftRight, meterScaleMidSide, meterScaleFrame, false),
                         meterMidSide = new BbcPpmMeterViewModel(meterScaleMono, meterScaleLeftRight, meterScaleMidSide, meterScaleFrame, true)  );
        }

        public BbcPpmViewModel() : this("","","","")
        { }
        #endregion

        #region Public Properties
        public EffectsRackType EffectType => EffectsRackType.BBCBridgePpm;

        /// <summary>
        /// Raises a change notification only when the value actually differs. Setting this property
        /// does not update the meters; only NumLegsDisplayChanged copies the count to them.
        /// </summary>
        public int NumLegs
        {
            get { return numLegs; }
            set
            {
                if ( numLegs != value )
                {
                    numLegs = value;
                    OnPropertyChanged( "NumLegs" );
                }
            }
        }

        public LedSwitchAssignerControlViewModel S20 { get { return s20; } }
        public BbcPpmMeterViewModel MeterLeftRight { get { return meterLeftRight; } }
        public BbcPpmMeterViewModel MeterMidSide { get { return meterMidSide; } }
        public LedSwitchAssignerControlViewModel MeterBridgeShowMidSide { get { return meterBridgeShowMidSide; } }
        public LedSwitchAssignerControlViewModel MeterBridgeShowLeftRight { get { return meterBridgeShowLeftRight; } }
        #endregion

        #region private
        private void UpdateMeterNumLegs()
        {

            MeterLeftRight.NumLegs = numLegs;
            MeterMidSide.NumLegs = numLegs;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Any event whose arguments are not IntValueEventArgs is ignored, leaving NumLegs and the
        /// meters unchanged. Otherwise a reported value of 2, for example, sets NumLegs to 2 and
        /// then sets both meters to 2.
        /// </summary>
        private void NumLegsDisplayChanged( object sender, ValueEventArgs eventArgs )
        {
            IntValueEventArgs IntValueArgs = eventArgs as IntValueEventArgs;

            if ( IntValueArgs == null )
                return;

            NumLegs = IntValueArgs.IntValue;
            UpdateMeterNumLegs();
        }
        #endregion

        #region ILoadsInAssignerScope Members

        public void LoadInScope( AssignerScope assignerScope )
        {
            // Child models
            MeterLeftRight.LoadInScope( assignerScope );
            MeterMidSide.LoadInScope( assignerScope );

            // Child controls
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {S20, "S20"},

                    {MeterBridgeShowMidSide, "ShowMS"},
                    {MeterBridgeShowLeftRight, "ShowMS.invert"},
                }
            );

            // The control is created only on the first call. Loading in a second scope therefore
            // adds no second handler and does not rename the control, which keeps the first
            // scope's prefix, regularity and index.
            if (numLegsControl == null)
            {
                numLegsControl = new EventAssignerControl( assignerScope.NamePrefix + "NumLegs", assignerScope.Regularity, assignerScope.Regular, assignerScope.Index );
                numLegsControl.DisplayChanged += NumLegsDisplayChanged;
            }
        }
        #endregion

        #region Implementation
        private EventAssignerControl numLegsControl;
        private int numLegs = 0;

        private readonly LedSwitchAssignerControlViewModel s20;
        private readonly BbcPpmMeterViewModel meterLeftRight;
        private readonly BbcPpmMeterViewModel meterMidSide;
        private readonly LedSwitchAssignerControlViewModel meterBridgeShowMidSide;
        private readonly LedSwitchAssignerControlViewModel meterBridgeShowLeftRight;
        #endregion
    }
}
