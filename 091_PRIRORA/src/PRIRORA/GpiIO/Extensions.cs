namespace PRIRORA.GpiIO
{
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;
    public static class Extensions
    {
        /// <summary>
        ///     Updates the current values by comparing them with a new set of inputStates, then propagates
        ///     GPI data.
        /// </summary>
        /// <param name="statesToUpdate">List of old states, which is updated with the new input.</param>
        /// <param name="inputStates">Collection of new states, representing a complete update.</param>
        /// <returns>
        ///     List of <see cref="Gpi" /> values that have changed, of any state. Empty if nothing has changed.
        /// </returns>
        public static List<Gpi> UpdateFrom(this List<Gpio> statesToUpdate, IEnumerable<Gpio> inputStates)
        {
            var changes = new List<Gpi>();

            // Null entries are dropped; inputs missing from the collection leave their held state
            // untouched.
            foreach (var state in inputStates.WhereNotNull())
            {
                // To be safe, we use the state's Number property as the index.
                int index = state.Number - 1;
                // States are positional: number N lives at index N-1, so numbers beyond the list
                // are skipped, and unchanged states produce nothing.
                if (index >= statesToUpdate.Count || statesToUpdate[index].Status == state.Status)
                    continue;
                // Update our GPO states
                statesToUpdate[index] = state;
                // Every non-On Gpio state, including Invalid, is reported as Off.
                Gpi.State newState = (state.Status == Gpio.State.Set) ? Gpi.State.On : Gpi.State.Off;
                changes.Add(new Gpi(state.Number, newState));
            }
            return changes;
        }

        #region "Port Activity"
 
        /// <summary>
        ///     Update a signalNumber's state by comparing to a new set of inputActivity
        /// </summary>
        /// <param name="statesToUpdate">The old states</param>
        /// <param name="inputActivity">The new states</param>
        /// <param name="stateIndex">The signalNumber to evaluate</param>
        /// <param name="inputNumber">The signalNumber for the new data (Index + 1)</param>
        /// <returns>A ready-to-send set of outputChanges, or null if nothing to send</returns>
        public static Gpi UpdateAtIndexFromActivity(this List<Gpio> statesToUpdate, int stateIndex, GpiCollection inputActivity, int inputNumber)
        {
            // A destination leg past the held states yields no change rather than an exception.
            if (statesToUpdate.Count <= stateIndex)
                return null;

            // Get the late state
            Gpi input = inputActivity.GpiList.WhereNotNull().FirstOrDefault(a => a.Number == inputNumber);

            if (input == null)
                return null;

            // Ok we got a state matching our signalNumber
            Gpio.State newState = (input.Status == Gpi.State.On) ? Gpio.State.Set : Gpio.State.NotSet;

            // Is this a change?
            if (statesToUpdate[stateIndex].Status == newState)
                return null;

            // The stored number is derived from the index, e.g. index 2 becomes number 3,
            // regardless of the source's number.
            int gpoNumber = stateIndex + 1;
            statesToUpdate[stateIndex] = new Gpio(gpoNumber, newState);

            // The returned Gpi carries the destination's number but the source's raw status.
            return new Gpi(gpoNumber, input.Status);
        }

        #endregion
    }
}
