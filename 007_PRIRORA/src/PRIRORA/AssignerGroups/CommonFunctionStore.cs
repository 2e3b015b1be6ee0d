/*
 * Hands out function ids so that each distinct display text and colour, integer and colour, LED
 * colour or legend id is backed by at most one function object for the whole process. Each getter
 * looks its key up in a static cache under that cache's own lock, builds and stores the function
 * only on a miss, and returns the id. Display, integer and LED functions are made unassignable
 * with regular and index 0. Legend ids instead carry the regularity, regular, index and location
 * of the function they label.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Manages common functions of certain kinds, like 'Integer' and 'LED' functions, to prevent duplicates.
    /// </summary>
    public static class CommonFunctionStore
    {
        /// <summary>
        /// The key is the display string with the alternate string appended, where a null alternate
        /// counts as empty, paired with the colour.
        /// </summary>
        private static readonly Dictionary<Tuple<string, LedColourType>, DisplayFunction> displayFunctions = new Dictionary<Tuple<string, LedColourType>, DisplayFunction>();
        /// <summary>
        /// Records the legend ids whose LegendFunction has already been built; FunctionId's own
        /// equality decides what counts as a duplicate.
        /// </summary>
        private static readonly HashSet<FunctionId> legendFunctions = new HashSet<FunctionId>();
        private static readonly Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction> intFunctions = new Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction>();
        private static readonly Dictionary<LedColourType, ReadonlyLedAssignerFunction> ledFunctions = new Dictionary<LedColourType, ReadonlyLedAssignerFunction>();
        /// <summary>
        /// Each cache has its own lock, so lookups of different kinds don't wait on each other.
        /// </summary>
        private static readonly object displayIdLock = new object();
        private static readonly object legendIdLock = new object();
        private static readonly object intIdLock = new object();
        private static readonly object ledIdLock = new object();

        public static FunctionId GetDisplayFunctionId(string displayString, LedColourType displayColour = LedColourType.Red, string altDisplayString = null)
        {
            DisplayFunction displayFunction;
            var key = new Tuple<string, LedColourType>(displayString + (altDisplayString ?? String.Empty), displayColour);
            lock (displayIdLock)
            {
                if (!displayFunctions.TryGetValue(key, out displayFunction))
                {
                    // The name holds only the colour and the main string: Green and "Mute" give
                    // "Display.Green.Mute". The alternate string goes to the function itself.
                    displayFunction = new DisplayFunction("Display." + displayColour + "." + displayString, AssignerRegularity.Unassignable, 0, 0, displayString, altDisplayString, displayColour);
                    displayFunctions.Add(key, displayFunction);
                }
            }
            return displayFunction.Id;
        }

        public static FunctionId GetLegendFunctionId(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, AssignerFunctionLocation originalFunctionLocation, bool createFunctionIfMissing = true)
        {
            // The id is rebuilt on every call; "Pan" at location Internal gives
            // "Legend.Internal.Pan". With createFunctionIfMissing false, the id is returned
            // without being recorded or backed by a LegendFunction.
            var controlFuncId = new FunctionId("Legend." + originalFunctionLocation + "." + originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex);
            lock (legendIdLock)
            {
                // Add returns false for an id already recorded, so a LegendFunction is constructed
                // at most once per id.
                if (createFunctionIfMissing && legendFunctions.Add(controlFuncId))
                {
                    new LegendFunction(controlFuncId, originalFunctionName, originalFunctionLocation);
                }
            }
            return controlFuncId;
        }

        public static FunctionId GetIntFunctionId(int integerValue, LedColourType displayColour = LedColourType.Red)
        {
            ReadonlyIntAssignerFunction intAssignerFunction;
            var key = new Tuple<int, LedColourType>(integerValue, displayColour);
            lock (intIdLock)
            {
                if (!intFunctions.TryGetValue(key, out intAssignerFunction))
                {
                    // No separator is placed between colour and number, so Red and 5 give
                    // "Integer.Red5".
                    intAssignerFunction = new ReadonlyIntAssignerFunction("Integer." + displayColour + integerValue, AssignerRegularity.Unassignable, 0, 0, integerValue, displayColour);
                    intFunctions.Add(key, intAssignerFunction);
                }
            }
            return intAssignerFunction.Id;
        }

        public static FunctionId GetColourLedFunctionId(LedColourType displayColour)
        {
            ReadonlyLedAssignerFunction ledAssignerFunction;
            lock (ledIdLock)
            {
                if (!ledFunctions.TryGetValue(displayColour, out ledAssignerFunction))
                {
                    // Created already On and tagged twice, with a general LED tag and a tag for
                    // the colour.
                    ledAssignerFunction = new ReadonlyLedAssignerFunction("LED." + displayColour, AssignerRegularity.Unassignable, 0, 0, LedStatus.On, new[] { "LED", "LED." + displayColour }, displayColour);
                    ledFunctions.Add(displayColour, ledAssignerFunction);
                }
            }
            return ledAssignerFunction.Id;
        }
    }
}
