using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.PowerStatus
{
    /// <summary>
    /// A function to convey boolean power status. Set valid and subscribe to events if you care
    /// about good or bad status, otherwise handle the input as <see cref="SwitchValueEventArgs"/>.
    /// </summary>
    public class PsuStatusAssignerFunction : AssignerFunction
    {
        private static readonly LedValueEventArgs psuGoodLedValue =
            LedValueEventArgs.Create(LedStatus.SolidOn, LedColourType.Green);

        /// <summary>
        /// Fixed at construction; decides whether switch presses may drive the power status.
        /// </summary>
        private readonly bool allowSwitchInput;
        /// <summary>
        /// Status events are raised only while this is true; the LED output is sent either way.
        /// </summary>
        private bool psuValid;

        /// <summary>
        /// Initialises a new instance of <see cref="PsuStatusAssignerFunction"/>.
        /// </summary>
        /// <param name="name">Function name</param>
        /// <param name="regularity">Regularity</param>
        /// <param name="regular">Regular</param>
        /// <param name="index">Index</param>
        /// <param name="allowSwitchInput">If true, accepts <see cref="SwitchValueEventArgs"/> input
        /// to set power status.</param>
        public PsuStatusAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            bool allowSwitchInput = false)
            : this(name, regularity, regular, index, null, allowSwitchInput)
        {
        }

        /// <summary>
        /// Initialises a new instance of <see cref="PsuStatusAssignerFunction"/>.
        /// </summary>
        /// <param name="name">Function name</param>
        /// <param name="regularity">Regularity</param>
        /// <param name="regular">Regular</param>
        /// <param name="index">Index</param>
        /// <param name="initLedValueEventArgs">Custom initial value.</param>
        /// <param name="allowSwitchInput">If true, accepts <see cref="SwitchValueEventArgs"/> input
        /// to set power status.</param>
        public PsuStatusAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedValueEventArgs initLedValueEventArgs, bool allowSwitchInput = false)
            : base(name, regularity, regular, index, DisplayAs.Led,
                   initLedValueEventArgs, InputValidity.InvalidStateful,
                   OutputValidity.Stateful, DisplayUnits.Blank, LedColourType.None, true)
        {
            this.allowSwitchInput = allowSwitchInput;
            // Starts valid so the first SelectFunction call enables the output and, when allowed,
            // the switch input.
            psuValid = true;

            SelectFunction();
        }

        private static readonly LedValueEventArgs psuBadLedValue =
            LedValueEventArgs.Create(LedStatus.SolidOn, LedColourType.Amber);

        private void SelectFunction()
        {
            // Switch input stays enabled only when switch input is allowed and the status is
            // valid; otherwise input is made invalid.
            SetInputValidity(allowSwitchInput && psuValid ? InputValidity.Valid : InputValidity.InvalidStateless,
                             true);
            // An invalid status also invalidates the output, though IndicatePsuGood and
            // IndicatePsuBad still send LED values.
            SetOutputValidity(psuValid ? OutputValidity.Stateful : OutputValidity.InvalidStateless, true);
        }

        /// <summary>
        /// Sets the validity of power status.
        /// </summary>
        /// <param name="psuValid">True if valid.</param>
        public void SetPsuValidity(bool psuValid)
        {
            this.psuValid = psuValid;
            SelectFunction();
        }

        /// <summary>
        /// Raised when power status is good.
        /// </summary>
        public event EventHandler OnPsuGood;

        /// <summary>
        /// Raised when power status is bad.
        /// </summary>
        public event EventHandler OnPsuBad;

        /// <summary>
        /// Handle input event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void Input(ValueEventArgs e)
        {
            if (!(e is SwitchValueEventArgs switchValue))
            {
                return;
            }

            // A press means good and a release means bad, so a held switch shows good until it is
            // let go.
            if (switchValue.SwitchValue == SwitchEventType.Press)
            {
                IndicatePsuGood();
            }
            else if (switchValue.SwitchValue == SwitchEventType.Release)
            {
                IndicatePsuBad();
            }
        }

        /// <summary>
        /// Send a notification of "power status good".
        /// </summary>
        public void IndicatePsuGood()
        {
            // Subscribers are told only while the status is valid, but the green LED is sent
            // regardless.
            if (psuValid)
            {
                // Notify psu good event
                OnPsuGood?.Invoke(this, EventArgs.Empty);
            }
            // Update output with "power status good"
            SendToDisplays(psuGoodLedValue);
        }

        /// <summary>
        /// Send a notification of "power status bad".
        /// </summary>
        public void IndicatePsuBad()
        {
            // Subscribers are told only while the status is valid, but the amber LED is sent
            // regardless.
            if (psuValid)
            {
                // Notify psu bad event
                OnPsuBad?.Invoke(this, EventArgs.Empty);
            }
            // Update output with "power status bad"
            SendToDisplays(psuBadLedValue);
        }
    }
}
