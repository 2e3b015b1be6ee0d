/*
 * Drives a de-esser transfer-function graph from three real-valued assigner controls (threshold,
 * ratio and knee). It uses the same CompDynGraphCalc as the compressor graph but has no make-up
 * gain control. Property setters move event handlers from the outgoing control to the incoming
 * one. Each input value change goes to the calculator as one named parameter, any validity change
 * recomputes a combined validity, and the threshold control's colour sets the graph colour.
 * Assigning a control refreshes nothing by itself; that waits for the next event or a call to the
 * protected Update methods.
 */
using System;

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Dynamics
{
    public abstract class DynamicsSectionDeEsserTransferFunctionViewModel : DynamicsSectionTransferFunctionViewModel
    {
        #region Constructors

        /// <summary>
        /// Uses the constructor argument directly, which equals the NumPlotPoints value the base
        /// constructor has just set.
        /// </summary>
        protected DynamicsSectionDeEsserTransferFunctionViewModel( int numPlotPoints ) : base( numPlotPoints )
        {
            GraphCalculator = new CompDynGraphCalc( numPlotPoints, PlotRangeDb );
        }

        #endregion

        #region Public Properties

        #region Private

        /// <summary>
        /// The as-cast gives null if GraphCalculator is later replaced by something that is not a
        /// CompDynGraphCalc.
        /// </summary>
        private CompDynGraphCalc CompGraphCalculator
        {
            get { return GraphCalculator as CompDynGraphCalc; }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Detaches from the old control before attaching the new one, so a replaced control no
        /// longer moves the graph. The colour event is hooked on this control only.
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
        /// Ratio and knee use the same detach-then-attach pattern without the colour event.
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

        #endregion

        #endregion

        #region Private Fields

        private RealAssignerControlViewModel _thresholdRealVm = null;
        private RealAssignerControlViewModel _ratioRealVm = null;
        private RealAssignerControlViewModel _kneeRealVm = null;

        #endregion

        #region Protected Methods

        /// <summary>
        /// Valid when any assigned one of the three controls reports Valid, and Invalid when none
        /// is assigned or none is valid. For example, threshold Invalid, ratio unassigned and knee
        /// Valid gives Valid.
        /// </summary>
        protected void UpdateGraphOutputValidity()
        {
            GraphOutputValidity = ( ( _thresholdRealVm != null ) && ( _thresholdRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                    ( ( _ratioRealVm != null ) && ( _ratioRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                        ( ( _kneeRealVm != null ) && ( _kneeRealVm.OutputValid == OutputValidity.Valid ) )
                                            ? OutputValidity.Valid : OutputValidity.Invalid;
        }

        /// <summary>
        /// The graph colour tracks the threshold control. If no threshold control is assigned, the
        /// colour is left unchanged.
        /// </summary>
        protected void UpdateGraphColour()
        {
            if( _thresholdRealVm != null )
            {
                GraphColour = _thresholdRealVm.MainColour;
            }
        }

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
        /// Reads the field without a null check. The setter keeps this handler attached only to the
        /// control currently stored in _thresholdRealVm, so the raising control is that field's
        /// value.
        /// </summary>
        private void HandleThresholdInputValueChanged( object sender, EventArgs e )
        {
            CompGraphCalculator.SetValues( threshold: _thresholdRealVm.Value.InputValue );
        }

        /// <summary>
        /// Forwards only the ratio as a named argument on each value change, relying on the
        /// setter's hookup in the same way as the threshold handler.
        /// </summary>
        private void HandleRatioInputValueChanged( object sender, EventArgs e )
        {
            CompGraphCalculator.SetValues( ratio: _ratioRealVm.Value.InputValue );
        }

        /// <summary>
        /// Forwards only the knee, following the same pattern as the ratio and threshold handlers.
        /// </summary>
        private void HandleKneeInputValueChanged( object sender, EventArgs e )
        {
            CompGraphCalculator.SetValues( knee: _kneeRealVm.Value.InputValue );
        }

        #endregion
    }
}
