/*
 * Drives a gate/expander transfer-function graph from four real-valued assigner controls
 * (threshold, knee, depth and ratio) and an invert-mode LED switch, all feeding a
 * GateDynGraphCalc. Property setters move handlers from the outgoing control to the incoming one.
 * Value changes push one named parameter to the calculator, validity changes recompute a combined
 * validity, and the threshold control supplies the colour. Ratio and invert mode also combine into
 * EffectiveRatio, a bindable value recomputed whenever either changes. Depth reaches the
 * calculator as its range parameter, and ratio as its slope.
 */
using System;

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Dynamics
{
    public abstract class DynamicsSectionGateTransferFunctionViewModel : DynamicsSectionTransferFunctionViewModel
    {
        #region Constructors

        protected DynamicsSectionGateTransferFunctionViewModel( int numPlotPoints ) : base( numPlotPoints )
        {
            // The base constructor has already set the point count, and the calculator spans the
            // fixed PlotRangeDb.
            GraphCalculator = new GateDynGraphCalc( numPlotPoints, PlotRangeDb );
        }

        #endregion

        #region Public Properties

        #region Private

        /// <summary>
        /// Typed access to GraphCalculator. The as-cast yields null if it is replaced by a
        /// calculator of another type.
        /// </summary>
        private GateDynGraphCalc GateGraphCalculator
        {
            get { return GraphCalculator as GateDynGraphCalc; }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Unhooks the old control before hooking the new one, so only the current control drives
        /// the graph. This is the one control whose colour event is observed.
        /// </summary>
        protected RealAssignerControlViewModel ThresholdRealVm
        {
            get{ return _thresholdRealVm; }
            set
            {
                if( _thresholdRealVm != null )
                {
                    _thresholdRealVm.Value.InputValueChanged -= HandleThresholdInputValueChanged;
                    _thresholdRealVm.OutputValidityChanged -= HandleOutputValidityChanged;
                    _thresholdRealVm.MainColourChanged -= HandleMainColourChanged;
                }

                _thresholdRealVm = value;

                if( _thresholdRealVm != null )
                {
                    _thresholdRealVm.Value.InputValueChanged += HandleThresholdInputValueChanged;
                    _thresholdRealVm.OutputValidityChanged += HandleOutputValidityChanged;
                    _thresholdRealVm.MainColourChanged += HandleMainColourChanged;
                }
            }
        }

        /// <summary>
        /// Knee, depth and ratio share this pattern: a value handler plus the shared validity
        /// handler, with no colour hook.
        /// </summary>
        protected RealAssignerControlViewModel KneeRealVm
        {
            get{ return _kneeRealVm; }
            set
            {
                if( _kneeRealVm != null )
                {
                    _kneeRealVm.Value.InputValueChanged -= HandleKneeInputValueChanged;
                    _kneeRealVm.OutputValidityChanged -= HandleOutputValidityChanged;
                }

                _kneeRealVm = value;

                if( _kneeRealVm != null )
                {
                    _kneeRealVm.Value.InputValueChanged += HandleKneeInputValueChanged;
                    _kneeRealVm.OutputValidityChanged += HandleOutputValidityChanged;
                }
            }
        }

        /// <summary>
        /// Depth changes reach the calculator as its range parameter.
        /// </summary>
        protected RealAssignerControlViewModel DepthRealVm
        {
            get{ return _depthRealVm; }
            set
            {
                if( _depthRealVm != null )
                {
                    _depthRealVm.Value.InputValueChanged -= HandleDepthInputValueChanged;
                    _depthRealVm.OutputValidityChanged -= HandleOutputValidityChanged;
                }

                _depthRealVm = value;

                if( _depthRealVm != null )
                {
                    _depthRealVm.Value.InputValueChanged += HandleDepthInputValueChanged;
                    _depthRealVm.OutputValidityChanged += HandleOutputValidityChanged;
                }
            }
        }

        /// <summary>
        /// Ratio changes update both EffectiveRatio and the calculator's slope.
        /// </summary>
        protected RealAssignerControlViewModel RatioRealVm
        {
            get{ return _ratioRealVm; }
            set
            {
                if( _ratioRealVm != null )
                {
                    _ratioRealVm.Value.InputValueChanged -= HandleRatioInputValueChanged;
                    _ratioRealVm.OutputValidityChanged -= HandleOutputValidityChanged;
                }

                _ratioRealVm = value;

                if( _ratioRealVm != null )
                {
                    _ratioRealVm.Value.InputValueChanged += HandleRatioInputValueChanged;
                    _ratioRealVm.OutputValidityChanged += HandleOutputValidityChanged;
                }
            }
        }

        /// <summary>
        /// The switch is hooked through BoolLedStateChanged instead of an input value. Its validity
        /// event triggers the same combined recomputation, although the switch's own validity is
        /// not one of the terms in UpdateGraphOutputValidity.
        /// </summary>
        protected LedSwitchAssignerControlViewModel InvertModeSwitchVm
        {
            get{ return _invertModeSwitchVm; }
            set
            {
                if( _invertModeSwitchVm != null )
                {
                    _invertModeSwitchVm.BoolLedStateChanged -= HandleInvertModeStateChanged;
                    _invertModeSwitchVm.OutputValidityChanged -= HandleOutputValidityChanged;
                }

                _invertModeSwitchVm = value;

                if( _invertModeSwitchVm != null )
                {
                    _invertModeSwitchVm.BoolLedStateChanged += HandleInvertModeStateChanged;
                    _invertModeSwitchVm.OutputValidityChanged += HandleOutputValidityChanged;
                }
            }
        }

        #endregion

        #endregion

        #region Private Fields

        /// <summary>
        /// All start null until a subclass assigns the controls.
        /// </summary>
        private RealAssignerControlViewModel _thresholdRealVm = null;
        private RealAssignerControlViewModel _kneeRealVm = null;
        private RealAssignerControlViewModel _depthRealVm = null;
        private RealAssignerControlViewModel _ratioRealVm = null;
        private LedSwitchAssignerControlViewModel _invertModeSwitchVm = null;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Valid when any assigned control among threshold, knee, depth and ratio reports Valid.
        /// For example, only depth Valid still yields Valid. With none assigned or none valid, the
        /// result is Invalid.
        /// </summary>
        protected void UpdateGraphOutputValidity()
        {
            GraphOutputValidity = ( ( _thresholdRealVm != null ) && ( _thresholdRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                    ( ( _kneeRealVm != null ) && ( _kneeRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                        ( ( _depthRealVm != null ) && ( _depthRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                            ( ( _ratioRealVm != null ) && ( _ratioRealVm.OutputValid == OutputValidity.Valid ) )
                                                ? OutputValidity.Valid : OutputValidity.Invalid;
        }

        /// <summary>
        /// Colour comes from the threshold control and is left unchanged when no threshold control
        /// is assigned.
        /// </summary>
        protected void UpdateGraphColour()
        {
            if( _thresholdRealVm != null )
            {
                GraphColour = _thresholdRealVm.MainColour;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Raises PropertyChanged only when double.Equals reports a different value, so rewriting
        /// the same ratio is silent. Under Equals, two NaN values also compare equal.
        /// </summary>
        public double EffectiveRatio
        {
            get{ return _effectiveRatio; }
            set
            {
                if( !_effectiveRatio.Equals( value ) )
                {
                    _effectiveRatio = value;
                    OnPropertyChanged( "EffectiveRatio" );
                }
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Starts at 0.0 and keeps that value until the ratio or the invert mode first changes.
        /// </summary>
        private double _effectiveRatio;

        #endregion

        #region Private Methods

        private void HandleOutputValidityChanged( object sender, EventArgs e )
        {
            UpdateGraphOutputValidity();
        }

        private void HandleMainColourChanged( object sender, EventArgs e )
        {
            UpdateGraphColour();
        }

        /// <summary>
        /// Mirrors the ratio about 1.0 when invert mode is on: a ratio of 0.5 gives 2.0 − 0.5 = 1.5
        /// when inverted and 0.5 otherwise, and 1.0 maps to itself. It reads both the switch and
        /// the ratio control, so both need to be assigned by the time either handler runs.
        /// </summary>
        private void UpdateEffectiveRatio()
        {
            EffectiveRatio = _invertModeSwitchVm.BoolLedState ? 2.0 - _ratioRealVm.Value.InputValue
                                                                    : _ratioRealVm.Value.InputValue;
        }

        /// <summary>
        /// Reads through the property, which returns the same field. The calculator receives just
        /// the threshold in this call.
        /// </summary>
        private void HandleThresholdInputValueChanged( object sender, EventArgs e )
        {
            GateGraphCalculator.SetValues( threshold: ThresholdRealVm.Value.InputValue );
        }

        private void HandleKneeInputValueChanged( object sender, EventArgs e )
        {
            GateGraphCalculator.SetValues( knee: KneeRealVm.Value.InputValue );
        }

        /// <summary>
        /// Depth is forwarded under the calculator's range parameter name.
        /// </summary>
        private void HandleDepthInputValueChanged( object sender, EventArgs e )
        {
            GateGraphCalculator.SetValues( range: DepthRealVm.Value.InputValue );
        }

        /// <summary>
        /// EffectiveRatio is refreshed first. The calculator then gets the raw, uninverted ratio as
        /// slope, with inversion sent to it separately through invert.
        /// </summary>
        private void HandleRatioInputValueChanged( object sender, EventArgs e )
        {
            UpdateEffectiveRatio();
            GateGraphCalculator.SetValues( slope: RatioRealVm.Value.InputValue );
        }

        /// <summary>
        /// Makes the same two updates for the switch: EffectiveRatio is recomputed with the new
        /// state, and the state itself goes to the calculator as invert.
        /// </summary>
        private void HandleInvertModeStateChanged( object sender, EventArgs e )
        {
            UpdateEffectiveRatio();
            GateGraphCalculator.SetValues( invert: _invertModeSwitchVm.BoolLedState );
        }

        #endregion
    }
}
