/*
 * Keeps a graph calculation in step with four editable numeric inputs. Each property setter moves
 * the shared change handler from the old view model to the new one, so any assigned input that
 * changes makes UpdateGraph read all four current values and pass them to the calculation
 * together. Assigning a view model does not refresh the graph by itself; values reach it only on
 * the next input change.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Dynamics
{
    public class GateDynGraphCalcUpdater
    {
        private readonly GateDynGraphCalc _graphCalc;
        /// <summary>
        /// Each of these may be null, in which case its value is passed to the calculation as null.
        /// </summary>
        private RealAssignerControlViewModel _rangeVM;
        private RealAssignerControlViewModel _kneeVM;
        private RealAssignerControlViewModel _thresholdVM;
        private RealAssignerControlViewModel _slopeVM;

        public GateDynGraphCalcUpdater(PRIRORA.DisplayUtils.GateDynGraphCalc graphCalc)
        {
            _graphCalc = graphCalc;
        }

        public RealAssignerControlViewModel RangeVM {
            get { return _rangeVM; }
            set {
                // Reassigning the same instance returns early so the handler is not attached a
                // second time.
                if (_rangeVM == value)
                    return;

                // Detaching from the old instance stops its later edits from still driving this
                // graph.
                if (_rangeVM != null)
                    _rangeVM.Value.InputValueChanged -= OnInputValueChanged;

                _rangeVM = value;

                if (_rangeVM != null)
                    _rangeVM.Value.InputValueChanged += OnInputValueChanged;
            }
        }

        public RealAssignerControlViewModel KneeVM {
            get { return _kneeVM; }
            set { 
                if (_kneeVM == value)
                    return;

                if (_kneeVM != null)
                    _kneeVM.Value.InputValueChanged -= OnInputValueChanged;

                _kneeVM = value;

                if (_kneeVM != null)
                    _kneeVM.Value.InputValueChanged += OnInputValueChanged;

            }
        }

        public RealAssignerControlViewModel ThresholdVM {
            get { return _thresholdVM; }
            set {
                if (_thresholdVM == value)
                    return;

                if (_thresholdVM != null)
                    _thresholdVM.Value.InputValueChanged -= OnInputValueChanged;

                _thresholdVM = value;

                if (_thresholdVM != null)
                    _thresholdVM.Value.InputValueChanged += OnInputValueChanged;
            }
        }

        public RealAssignerControlViewModel SlopeVM {
            get { return _slopeVM; }
            set {
                if (_slopeVM == value)
                    return;

                if (_slopeVM != null)
                    _slopeVM.Value.InputValueChanged -= OnInputValueChanged;

                _slopeVM = value;

                if (_slopeVM != null)
                    _slopeVM.Value.InputValueChanged += OnInputValueChanged;
            }
        }
        
        private void OnInputValueChanged(object sender, EventArgs e)
        {
            UpdateGraph();
        }
        
        /// <summary>
        /// Every change sends the full set of four values, not just the one that changed.
        /// </summary>
        private void UpdateGraph()
        {
            double? d = SlopeVM == null ? null : (double?)SlopeVM.Value.InputValue;
            // A lifted comparison with null is false, so a missing slope stays null, while 0.5
            // becomes 5.0 and 1.0 is kept.
            if (d < 1.0)
                d = 5.0;
            // Arguments go in the order range, slope, threshold, knee, which differs from the
            // property order.
            _graphCalc.SetValues(
                RangeVM == null ? null : (double?)RangeVM.Value.InputValue,
                d,
                ThresholdVM == null ? null : (double?)ThresholdVM.Value.InputValue,
                KneeVM == null ? null : (double?)KneeVM.Value.InputValue);
        }
    }
}
