namespace PRIRORA.GpiIO
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.UtilsLib;

    /// <summary>
    ///     Base class for GPI input drivers. Externally provided states are applied to the states held by the driver,
    ///     and activity is raised for those that have changed.
    /// </summary>
    public abstract class InputDriverBase : MultiGpiStatesIO<GpiStatesEventArgs>, IGpiSource
    {
        protected InputDriverBase(int stateCount) : base(stateCount)
        {
        }

        /// <summary>
        ///     Applies an externally-provided set of states to those currently being held internally by the driver, thereby
        ///     generating <see cref="InputDriverBase.StatesChanged" /> and <see cref="InputDriverBase.GeneratedActivity" />
        ///     activity when at least one of those states has changed in the collection of states that match any states being
        ///     held.   States that are held but not present in the collection provided will not be evaluated, thereby permitting
        ///     the collection of states to contain a larger number of total values than those that are being held, if desired.
        /// </summary>
        /// <param name="states">States to be applied</param>
        protected void ApplyStates(GpioCollection states)
        {
            PriroraAssert.Assert(states != null);

            // The Where clause applies each state through SetState as a side effect; only states
            // it accepts become changes.
            var changes =
                states.GpioList.WhereNotNull()
                    .Where(CloneAssembly)
                    .Select(a => new {gpio = a, pinIsSet = a.Status == Gpio.State.Set})
                    .Select(
                        a =>
                            new Gpi(a.gpio.Number, a.pinIsSet ? Gpi.State.On : Gpi.State.Off))
                    .ToList();

            // Nothing is raised when no held state changed, so listeners see only real
            // transitions.
            if (changes.Count == 0)
                return;

            // Listeners get the full held States first, then only the changed pins as activity.
            OnStatesChanged(new GpiStatesEventArgs(States));
            FormatFunction(new GpiInputEventArgs(new GpiCollection(changes)));
        }

        #region "IRoutableObject Implementation"

        string IRoutable.RouteName
        {
            get
            {
                return "Input";
            }
        }

        RoutingPoint IRoutable.RoutingPoint
        {
            get
            {
                return RoutingPoint.Source;
            }
        }

        #endregion

        public override string ToString()
        {
            return "GPI Input: " + base.ToString();
        }


        public event EventHandler<GpiInputEventArgs> GeneratedActivity;

        private void FormatFunction(GpiInputEventArgs e)
        {
            EventHandler<GpiInputEventArgs> handler = GeneratedActivity;
            handler?.Invoke(this, e);
        }

        private bool CloneAssembly(Gpio gpi)
        {
            // The result of SetState decides whether this state counts as a change.
            return SetState(gpi.Number, gpi.Status);
        }
    }
}
