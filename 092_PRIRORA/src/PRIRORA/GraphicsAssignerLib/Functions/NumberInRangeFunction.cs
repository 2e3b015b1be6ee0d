/*
 * Holds an integer whose allowed range is driven by two nested bound functions, named with .Min
 * and .Max suffixes. When either bound receives input, it stores and displays the new bound and
 * then raises ValueChanged. The outer function handles that by updating its range, clamping its
 * own stored value into it and sending the result to its displays. Direct input to the outer
 * function stores and displays the value as given.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Functions
{
    public class NumberInRangeFunction : IntAssignerFunction
    {
        private readonly BoundFunction _minFunction;
        private readonly BoundFunction _maxFunction;

        /// <summary>
        /// Current value as last stored here; it starts at initValue, or at min when initValue is
        /// null.
        /// </summary>
        private int _value;

        public NumberInRangeFunction(string name, AssignerRegularity regularity, int regular, int index, int min, int max, int? initValue = null)
            : base(name, regularity, regular, index, DisplayAs.Value, new IntValueEventArgs(initValue ?? min), min, max)
        {
            _minFunction = new BoundFunction(name + ".Min", regularity, regular, index, min);
            _minFunction.ValueChanged += OnBoundChanged;

            _maxFunction = new BoundFunction(name + ".Max", regularity, regular, index, max);
            _maxFunction.ValueChanged += OnBoundChanged;

            _value = initValue ?? min;
        }

        /// <summary>
        /// A number at regular and index 0 of a regularity whose range is set through its Min and Max functions; until
        /// they are set the range is 0 to 0 (026's overview paging functions).
        /// </summary>
        public NumberInRangeFunction(string name, AssignerRegularity regularity)
            : this(name, regularity, 0, 0, 0, 0)
        {
        }

        private void OnBoundChanged(object sender, EventArgs e)
        {
            SetRange(_minFunction.Value, _maxFunction.Value);
            // Clamps into the new range: with min 0, max 10 and value 15, Max gives 15 and Min
            // gives 10. If min exceeds max, the result is max.
            _value = Math.Min(_maxFunction.Value, Math.Max(_minFunction.Value, _value));
            SendToDisplays(new IntValueEventArgs(_value));
        }

        protected override void IntInput(IntValueEventArgs e)
        {
            // No clamping happens in this method; the value is stored and echoed as received.
            _value = e.IntValue;
            SendToDisplays(new IntValueEventArgs(_value));
        }

        private class BoundFunction : AssignerFunction
        {
            private int _value;

            public BoundFunction(string name, AssignerRegularity regularity, int regular, int index, int initValue)
                : base(name, regularity, regular, index, DisplayAs.Value, new IntValueEventArgs(initValue))
            {
                _value = initValue;
            }

            internal event EventHandler ValueChanged;

            private void RaiseValueChanged()
            {
                var handler = ValueChanged;
                if (handler != null)
                {
                    handler(this, new IntValueEventArgs(_value));
                }
            }

            public int Value
            {
                get
                {
                    return _value;
                }
            }

            protected override void Input(ValueEventArgs e)
            {
                if (e is IntValueEventArgs)
                {
                    _value = (e as IntValueEventArgs).IntValue;
                }
                else if (e is RealValueEventArgs)
                {
                    // Other argument types leave the bound unchanged but still redisplay it and
                    // raise ValueChanged.
                    _value = (e as RealValueEventArgs).RealValueAsInt;
                }

                SendToDisplays(new IntValueEventArgs(_value));

                // Raised after _value is set, so OnBoundChanged reads the new bound through Value.
                RaiseValueChanged();

            }
        }
    }
}
