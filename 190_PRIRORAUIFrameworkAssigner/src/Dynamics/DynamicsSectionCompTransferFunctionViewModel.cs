/*
 * Keeps a compressor-style transfer-function graph in step with four real-valued assigner
 * controls: threshold, ratio, knee and make-up gain. Each control is attached through a property
 * setter that moves its event handlers from the old control to the new one. A change in any
 * control's value is pushed into the CompDynGraphCalc created in the constructor, one parameter at
 * a time. A validity change from any control recomputes one combined graph validity, and the
 * threshold control's colour sets the graph colour. Assigning a control refreshes nothing itself:
 * validity and colour change only when an event fires or a subclass calls the protected Update
 * methods.
 */
using System;

using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Dynamics
{
    public abstract class DynamicsSectionCompTransferFunctionViewModel : DynamicsSectionTransferFunctionViewModel
    {
        #region Constructors

        /// <summary>
        /// The base constructor has already stored numPlotPoints by the time this body runs, so
        /// NumPlotPoints holds the argument here. The calculator is sized to that many points over
        /// the fixed PlotRangeDb span.
        /// </summary>
        protected DynamicsSectionCompTransferFunctionViewModel( int numPlotPoints ) : base( numPlotPoints )
        {
            GraphCalculator = new CompDynGraphCalc( NumPlotPoints, PlotRangeDb );
        }

        #endregion

        #region Public Properties

        #region Private

        /// <summary>
        /// Typed view of the shared GraphCalculator. The as-cast yields null if a subclass later
        /// replaces GraphCalculator with a calculator of another type.
        /// </summary>
        private CompDynGraphCalc CompGraphCalculator
        {
            get { return GraphCalculator as CompDynGraphCalc; }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Unhooking the previous control before storing the new one means a replaced control stops
        /// driving the graph. Assigning the same instance again unhooks and rehooks it, leaving a
        /// single subscription. The control's current value is not pushed into the calculator here;
        /// that happens on its next InputValueChanged.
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
        /// Same detach-then-attach pattern as ThresholdRealVm but without the colour hook, so the
        /// ratio control never changes GraphColour.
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
        /// Knee follows the ratio pattern: its value feeds the calculator's knee parameter and its
        /// validity feeds the combined validity.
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
        /// Make-up gain is forwarded as makeupGain. Like ratio and knee, it has no effect on the
        /// graph colour.
        /// </summary>
        protected RealAssignerControlViewModel MakeUpRealVm
        {
            get{ return _makeUpRealVm; }
            set
            {
                if( _makeUpRealVm != null )
                {
                    _makeUpRealVm.Value.InputValueChanged -= HandleMakeUpInputValueChanged;
                    _makeUpRealVm.OutputValidityChanged -= HandleOutputValidityChanged;
                }

                _makeUpRealVm = value;

                if( _makeUpRealVm != null )
                {
                    _makeUpRealVm.Value.InputValueChanged += HandleMakeUpInputValueChanged;
                    _makeUpRealVm.OutputValidityChanged += HandleOutputValidityChanged;
                }
            }
        }

        #endregion

        #endregion

        #region Private Fields

        /// <summary>
        /// These fields stay null until a subclass assigns the controls, and each reader in this
        /// class checks for null first.
        /// </summary>
        private RealAssignerControlViewModel _thresholdRealVm = null;
        private RealAssignerControlViewModel _ratioRealVm = null;
        private RealAssignerControlViewModel _kneeRealVm = null;
        private RealAssignerControlViewModel _makeUpRealVm = null;

        #endregion

        #region Protected Methods

        /// <summary>
        /// The graph counts as Valid when at least one assigned control reports Valid, not when all
        /// do. For example, an invalid threshold with a valid ratio still gives Valid. Unassigned
        /// controls are skipped; with none assigned, or none valid, the result is Invalid.
        /// GraphOutputValidity only notifies when the result differs from the stored value.
        /// </summary>
        protected void UpdateGraphOutputValidity()
        {
            GraphOutputValidity = ( ( _thresholdRealVm != null ) && ( _thresholdRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                    ( ( _ratioRealVm != null ) && ( _ratioRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                        ( ( _kneeRealVm != null ) && ( _kneeRealVm.OutputValid == OutputValidity.Valid ) ) ||
                                            ( ( _makeUpRealVm != null ) && ( _makeUpRealVm.OutputValid == OutputValidity.Valid ) )
                                                ? OutputValidity.Valid : OutputValidity.Invalid;
        }

        /// <summary>
        /// Colour follows the threshold control alone. With no threshold control assigned, the
        /// existing GraphColour is left as it was.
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

        /// <summary>
        /// Shared by all four controls, so a validity change in any one of them re-evaluates the
        /// whole combination.
        /// </summary>
        private void HandleOutputValidityChanged( object sender, EventArgs e )
        {
            UpdateGraphOutputValidity();
        }

        private void HandleMainColourChanged( object sender, EventArgs e )
        {
            UpdateGraphColour();
        }

        /// <summary>
        /// Sends just the threshold as a named argument; the other parameters are not passed in
        /// this call. The null check covers the handler running while the field is null.
        /// </summary>
        private void HandleThresholdInputValueChanged( object sender, EventArgs e )
        {
            if(_thresholdRealVm != null)
            {
                CompGraphCalculator.SetValues( threshold: _thresholdRealVm.Value.InputValue );
            }
        }

        private void HandleRatioInputValueChanged( object sender, EventArgs e )
        {
            if(_ratioRealVm != null)
            {
                CompGraphCalculator.SetValues( ratio: _ratioRealVm.Value.InputValue );
            }
        }

        private void HandleKneeInputValueChanged( object sender, EventArgs e )
        {
            if(_kneeRealVm != null)
            {
                CompGraphCalculator.SetValues( knee: _kneeRealVm.Value.InputValue );
            }
        }

        /// <summary>
        /// Like the other value handlers, this forwards a single named parameter, here makeupGain,
        /// each time the control's input value changes.
        /// </summary>
        private void HandleMakeUpInputValueChanged( object sender, EventArgs e )
        {
            if(_makeUpRealVm != null)
            {
                CompGraphCalculator.SetValues( makeupGain: _makeUpRealVm.Value.InputValue );
            }
        }

        #endregion
    }
}
